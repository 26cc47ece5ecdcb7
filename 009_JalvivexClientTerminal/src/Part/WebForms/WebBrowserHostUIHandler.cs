namespace Jalvivex.ClientTerminal.Part.WebForms
{
    using System.Reflection;
    using System.Windows.Controls;
    using System.Windows.Navigation;

    /// <summary>
    /// Host options of the embedded browser. Script error dialogs are suppressed through the browser's Silent
    /// property after each navigation; the other options are kept for the host and change nothing in WPF's browser.
    /// </summary>
    public class WebBrowserHostUIHandler
    {
        private readonly WebBrowser browser;

        public WebBrowserHostUIHandler(WebBrowser browser)
        {
            this.browser = browser;
            browser.Navigated += this.OnBrowserNavigated;
        }

        public bool IsWebBrowserContextMenuEnabled { get; set; }

        public bool WebBrowserShortcutsEnabled { get; set; }

        public bool RenderWithVisualStyles { get; set; }

        public bool ScriptErrorsSuppressed { get; set; }

        public bool ScrollBarsEnabled { get; set; } = true;

        public int ZoomLevel { get; set; } = 100;

        private void OnBrowserNavigated(object sender, NavigationEventArgs e)
        {
            var activeX = typeof(WebBrowser).GetProperty("ActiveXInstance", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(this.browser);
            activeX?.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, activeX, new object[] { this.ScriptErrorsSuppressed });
        }
    }
}
