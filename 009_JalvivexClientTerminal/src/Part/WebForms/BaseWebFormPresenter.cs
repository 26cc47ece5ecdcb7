/*
 * Shared presenter for windows that show a web page. The constructor requires a URL under the
 * "Url" parameter, gives the view its title and URL, and subscribes to the application-closed
 * event. When the application closes, the view is told to exit, and that subscription is dropped
 * when the view is destroyed. Derived presenters supply their view and a localized title.
 */
namespace Jalvivex.ClientTerminal.Part.WebForms
{
    using Jalvivex.ClientTerminal.Framework.Hotkeys;
    using Jalvivex.ClientTerminal.Framework.Manager;
    using Jalvivex.ClientTerminal.Framework.Manager.Views;
    using System;
    using System.Collections.Generic;
    using NLog;

    public abstract class BaseWebFormPresenter : ManagedPresenterBase
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly IBaseWebFormView view;
        private readonly string windowTitle;
        private readonly ICloseMinimizeManager closeMinimizeManager;

        public const string UrlParameterKey = "Url";

        protected BaseWebFormPresenter(IBaseWebFormView view, Dictionary<string, object> parameters,
            IHotkeyManager hotkeyManager, ICloseMinimizeManager closeMinimizeManager, string windowTitle)
            : base(view, parameters, hotkeyManager)
        {
            this.view = view;
            this.windowTitle = windowTitle;
            this.closeMinimizeManager = closeMinimizeManager;

            // Checked before subscribing, so a missing URL throws InvalidOperationException
            // without leaving a handler on the close manager.
            if (!this.HasParameter(UrlParameterKey))
            {
                throw new InvalidOperationException("Web form should receive URL throught the parameters");
            }

            closeMinimizeManager.ApplicationClosed += this.OnApplicationClosed;
            view.Title = windowTitle;
            view.Url = this.GetParameter<string>(UrlParameterKey);
        }

        private void OnApplicationClosed(object sender, EventArgs e)
        {
            // Any exception from the view is logged as a warning and swallowed, so it does not
            // propagate to whatever raises ApplicationClosed.
            try
            {
                this.view.OnApplicationExit();
            }
            catch (Exception ex)
            {
                logger.Warn(ex, "Exception when handling application close");
            }
        }

        protected override void HandleViewDestroyed()
        {
            // Without this, the close manager would keep a reference to this presenter and call
            // OnApplicationExit on a destroyed view.
            this.closeMinimizeManager.ApplicationClosed -= this.OnApplicationClosed;
            base.HandleViewDestroyed();
        }

        public override bool IsSame(Dictionary<string, object> parameters)
        {
            return true;
        }

        public override object[] Additional
        {
            get { return new object[] {this.view}; }
        }

        public override string Caption
        {
            get { return this.windowTitle; }
        }

        public override string WindowType
        {
            get { return null; }
        }

        public override event EventHandler CaptionChanged;
    }
}
