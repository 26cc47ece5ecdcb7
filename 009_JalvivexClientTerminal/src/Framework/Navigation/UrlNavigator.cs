/*
 * Opens a URL through the system shell. Navigate ignores null; otherwise it runs Process.Start on
 * a background task, so the caller does not wait for the launched program.
 */
using System.Diagnostics;

using System.Threading.Tasks;

namespace Jalvivex.ClientTerminal.Framework.Navigation
{
    public class UrlNavigator
    {
        private readonly IWindowsNavigator windowsNavigator;

        public UrlNavigator(IWindowsNavigator windowsNavigator)
        {
            this.windowsNavigator = windowsNavigator;
        }

        public void Navigate(string url)
        {
            if (url == null)
                return;

            this.NavigateToWeb(url);
        }

        private void NavigateToWeb(string url)
        {
            Task.Factory.StartNew(() => Process.Start(url));
        }
    }
}
