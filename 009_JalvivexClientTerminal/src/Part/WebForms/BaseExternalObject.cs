namespace Jalvivex.ClientTerminal.Part.WebForms
{
    using Jalvivex.ClientTerminal.Framework.Manager.Views;
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public class BaseExternalObject
    {
        public IWindowView Window { get; set; }

        public void Close()
        {
            this.Window.Close();
        }

        /// <summary>
        /// Page script calls this, so only an absolute http or https address is handed to the
        /// shell; anything else is refused.
        /// </summary>
        public void OpenExternalBrowser(string url)
        {
            if (Uri.TryCreate(url, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
            }
        }
    }
}
