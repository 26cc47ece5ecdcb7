namespace Jalvivex.ClientTerminal.Part.WebForms
{
    using Jalvivex.ClientTerminal.Framework.Manager.Views;
    using System.Diagnostics;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Must stay public and COM-visible: WebBrowser.ObjectForScripting rejects objects that are
    /// not, and page script reaches these members through window.external.
    /// </summary>
    [ComVisible(true)]
    public class BaseExternalObject
    {
        public IWindowView Window { get; set; }

        /// <summary>
        /// Called from page script; closes the hosting window. Window must be set first, as
        /// BaseWebFormView does.
        /// </summary>
        public void Close()
        {
            this.Window.Close();
        }

        /// <summary>
        /// Hands the URL to the shell, so it opens in the default browser rather than inside the
        /// form.
        /// </summary>
        public void OpenExternalBrowser(string url)
        {
            Process.Start(url);
        }
    }
}
