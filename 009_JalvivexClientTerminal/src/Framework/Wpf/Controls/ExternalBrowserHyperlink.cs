/*
 * A Hyperlink that handles its own navigation request by starting a process from the target URI.
 */
using System;
using System.Diagnostics;
using System.Windows.Documents;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Controls
{
    public class ExternalBrowserHyperlink : Hyperlink
    {
        public ExternalBrowserHyperlink()
        {
            RequestNavigate += OnRequestNavigate;
        }

        private void OnRequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // AbsoluteUri throws for a relative Uri, so every link must carry an absolute target.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
