/*
 * Hosts a WPF WebBrowser for the web forms and exposes Url, External, IsScriptErrorsSuppressed and
 * IsScrollBarsEnabled as dependency properties. Their change callbacks push each value into the
 * browser or its host UI handler. A new Url triggers navigation, which first sets the zoom level
 * from the display scaling and, once per view, loads about:blank before the requested page. Load
 * state is tracked by the view model, which subscribes to the browser's events in the constructor.
 */
namespace Jalvivex.ClientTerminal.Part.WebForms
{
    using Jalvivex.ClientTerminal.Framework.AutoNotify;
    using Jalvivex.ClientTerminal.Framework.Wpf.Services;
    using Jalvivex.Common.Utils;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using NLog;
    using Application = System.Windows.Application;

    /// <summary>
    /// Interaction logic for WebBrowserView.xaml
    /// </summary>
    public partial class WebBrowserView
    {
        #region Dependency properties

        /// <summary>
        /// Only a change fires the callback, so assigning the same URL again does not reload the
        /// page, and setting it to null is ignored.
        /// </summary>
        public static readonly DependencyProperty UrlProperty =
            DependencyProperty.Register("Url", typeof(string), typeof(WebBrowserView),
                new UIPropertyMetadata(null, UrlPropertyChangedCallback));

        public static readonly DependencyProperty IsScriptErrorsSuppressedProperty =
            DependencyProperty.Register("IsScriptErrorsSuppressed", typeof(bool), typeof(WebBrowserView),
                new UIPropertyMetadata(false, IsScriptErrorsSuppressedPropertyChangedCallback));

        public static readonly DependencyProperty IsScrollBarsEnabledProperty =
            DependencyProperty.Register("IsScrollBarsEnabled", typeof(bool), typeof(WebBrowserView),
                new UIPropertyMetadata(true, IsScrollBarsEnabledPropertyChangedCallback));

        /// <summary>
        /// The value becomes the browser's ObjectForScripting, which page script reaches as
        /// window.external. WPF requires it to be an instance of a public, COM-visible class.
        /// </summary>
        public static readonly DependencyProperty ExternalProperty =
            DependencyProperty.Register("External", typeof(object), typeof(WebBrowserView),
                new UIPropertyMetadata(null, ExternalPropertyChangedCallback));

        #endregion

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly WebBrowserViewModel viewModel;
        private readonly WebBrowserHostUIHandler browserHandler;

        private bool zoomInitialized;
        private bool navigationInitialized;

        public WebBrowserView()
        {
            // The view model is created before InitializeComponent and attached to Browser after
            // it, since Browser exists only once the XAML is loaded.
            this.viewModel = WebBrowserViewModel.Create();
            this.InitializeComponent();
            // The handler starts with script errors suppressed and the context menu off. Later
            // changes to the two bool properties are forwarded to it.
            this.browserHandler = new WebBrowserHostUIHandler(this.Browser)
            {
                IsWebBrowserContextMenuEnabled = false,
                WebBrowserShortcutsEnabled = true,
                RenderWithVisualStyles = false,
                ScriptErrorsSuppressed = true
            };
            this.viewModel.Init(this.Browser);
        }

        public IWebBrowserViewModel ViewModel
        {
            get { return this.viewModel; }
        }

        public bool IsScriptErrorsSuppressed
        {
            get { return (bool) this.GetValue(IsScriptErrorsSuppressedProperty); }
            set { this.SetValue(IsScriptErrorsSuppressedProperty, value); }
        }

        public bool IsScrollBarsEnabled
        {
            get { return (bool)this.GetValue(IsScrollBarsEnabledProperty); }
            set { this.SetValue(IsScrollBarsEnabledProperty, value); }
        }

        public string Url
        {
            get { return (string) this.GetValue(UrlProperty); }
            set { this.SetValue(UrlProperty, value); }
        }

        public object External
        {
            get { return this.GetValue(ExternalProperty); }
            set { this.SetValue(ExternalProperty, value); }
        }

        private void InitializeZoom()
        {
            if (this.zoomInitialized)
            {
                return;
            }

            // The composition target exists only once the view is connected to a window. Until
            // then nothing is set and the flag stays false, so the next Navigate tries again.
            PresentationSource presentationSource = PresentationSource.FromVisual(this);
            if (presentationSource != null && presentationSource.CompositionTarget != null)
            {
                this.zoomInitialized = true;
                // M11 is the horizontal device scale, so at 144 DPI it is 1.5 and the zoom level
                // becomes 150.
                this.browserHandler.ZoomLevel = Convert.ToInt32(100.0 * presentationSource.CompositionTarget.TransformToDevice.M11);
            }
        }

        private void InitializeNavigation()
        {
            if (this.navigationInitialized)
            {
                return;
            }

            this.navigationInitialized = true;
            // Runs only before the first navigation, so the first Navigate call issues about:blank
            // and then the requested URL.
            this.Browser.Navigate("about:blank");
        }

        private void Navigate(string url)
        {
            this.InitializeZoom();
            this.InitializeNavigation();

            try
            {
                logger.Debug("Trying to open {0}", url);
                this.Browser.Navigate(url);
            }
            catch (Exception ex)
            {
                // Exceptions from Navigate are not rethrown; the view model records the error and
                // raises LoadError.
                this.viewModel.HandleNavigatingException(ex);
            }
        }

        private static void UrlPropertyChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            var view = (WebBrowserView) dependencyObject;
            if (e.NewValue != null)
            {
                view.Navigate((string) e.NewValue);
            }
        }

        private static void IsScriptErrorsSuppressedPropertyChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            var view = (WebBrowserView) dependencyObject;
            if (e.NewValue != null)
            {
                view.browserHandler.ScriptErrorsSuppressed = (bool) e.NewValue;
            }

        }

        private static void IsScrollBarsEnabledPropertyChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            var view = (WebBrowserView)dependencyObject;
            if (e.NewValue != null)
            {
                view.browserHandler.ScrollBarsEnabled = (bool)e.NewValue;
            }
        }

        private static void ExternalPropertyChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            var view = (WebBrowserView) dependencyObject;
            view.Browser.ObjectForScripting = e.NewValue;
        }
    }
}
