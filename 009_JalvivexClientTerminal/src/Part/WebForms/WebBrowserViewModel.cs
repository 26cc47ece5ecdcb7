/*
 * Tracks the loading state of one WebBrowser. Init subscribes to its Navigating and LoadCompleted
 * events. Each navigation sets IsLoading and clears the other flags, a completed load sets
 * IsLoadedSuccessfully, and a navigation exception sets IsError. Each change is passed on to
 * listeners through the view model's own Navigating, LoadCompleted and LoadError events.
 */
namespace Jalvivex.ClientTerminal.Part.WebForms
{
    using Jalvivex.ClientTerminal.Framework.AutoNotify;
    using Jalvivex.Common.Utils;
    using System;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using NLog;

    public class WebBrowserViewModel : AutoNotifyBaseClass, IWebBrowserViewModel
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The constructor is protected and the properties are virtual; instances come from Create,
        /// which builds them through the auto-notify proxy creator.
        /// </summary>
        protected WebBrowserViewModel()
        {
        }

        public static WebBrowserViewModel Create()
        {
            return AutoNotifyPropertyChangedProxyCreator.Instance.Create<WebBrowserViewModel>();
        }

        public virtual bool IsLoading { get; protected set; }

        public virtual bool IsLoadedSuccessfully { get; protected set; }

        public virtual bool IsError { get; protected set; }

        public event EventHandler<NavigatingCancelEventArgs> Navigating;

        public event EventHandler<NavigationEventArgs> LoadCompleted;

        public event EventHandler<NavigationEventArgs> LoadError;

        public void Init(WebBrowser browser)
        {
            browser.Navigating +=this.OnWebBrowserNavigating;
            browser.LoadCompleted += this.OnWebBrowserLoadCompleted;
        }

        private void OnWebBrowserNavigating(object sender, NavigatingCancelEventArgs e)
        {
            this.HandleNavigating(sender, e);
            this.Navigating.Raise(this, e);
        }

        private void OnWebBrowserLoadCompleted(object sender, NavigationEventArgs e)
        {
            if (this.HandleLoadCompleted(sender, e))
            {
                this.LoadCompleted.Raise(this, e);
            }
            else
            {
                this.LoadError.Raise(this, e);
            }
        }

        private void HandleNavigating(object sender, NavigatingCancelEventArgs e)
        {
            // A new navigation clears the result of the previous one, including an earlier error.
            this.IsLoading = true;
            this.IsLoadedSuccessfully = false;
            this.IsError = false;
        }

        public void HandleNavigatingException(Exception ex)
        {
            this.IsLoading = false;
            this.IsLoadedSuccessfully = false;
            this.OnError("Navigating error", ex);
            // LoadError is raised with null event data here, so handlers must not assume e is set.
            this.LoadError.Raise(this, null);
        }

        private bool HandleLoadCompleted(object sender, NavigationEventArgs e)
        {
            this.IsLoading = false;
            this.IsLoadedSuccessfully = true;
            return true;
        }

        /// <summary>
        /// Logs the exception with the message when one is given, and the message alone otherwise.
        /// </summary>
        private void OnError(string errorMessageForLog, Exception ex = null)
        {
            this.IsError = true;
            if (ex != null)
            {
                logger.Error(ex, errorMessageForLog);
            }
            else
            {
                logger.Error(errorMessageForLog);
            }
        }
    }
}
