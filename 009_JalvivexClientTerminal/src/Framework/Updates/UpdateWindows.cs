using System;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using NetSparkle;
using NetSparkle.Interfaces;

namespace Jalvivex.ClientTerminal.Framework.Updates
{
    /// <summary>
    /// Tells the user which versions the update feed offers; owned by the given window.
    /// </summary>
    public class UpdateWindow : Window, INetSparkleForm
    {
        public static UpdateWindow Create(NetSparkleAppCastItem[] updates, IntPtr ownerWindowHandle)
        {
            var window = new UpdateWindow
            {
                Title = Strings.T("Update available"),
                Content = Strings.T("New version: ") + string.Join(", ", updates.Select(u => u.Version)),
                SizeToContent = SizeToContent.WidthAndHeight,
            };
            new WindowInteropHelper(window).Owner = ownerWindowHandle;
            return window;
        }
    }

    /// <summary>
    /// Shows that a version is being downloaded; owned by the given window.
    /// </summary>
    public class DownloadWindow : Window, INetSparkleDownloadProgress
    {
        public static DownloadWindow Create(NetSparkleAppCastItem item, IntPtr ownerWindowHandle)
        {
            var window = new DownloadWindow
            {
                Title = Strings.T("Downloading update"),
                Content = Strings.T("Downloading version ") + item.Version,
                SizeToContent = SizeToContent.WidthAndHeight,
            };
            new WindowInteropHelper(window).Owner = ownerWindowHandle;
            return window;
        }
    }
}
