/*
 * Configures a window with no border, no resizing and no taskbar button, kept on top and sized to
 * its content. CurrentContent swaps what it shows, and TopLeft moves it by its screen position.
 */
using System.Windows;
using Jalvivex.ClientTerminal.Framework.Manager.Views.Wpf;

namespace Jalvivex.ClientTerminal.Part.Tray
{
    /// <summary>
    /// The tray window: a borderless window over the taskbar corner that shows the current tray content.
    /// </summary>
    public class TrayView : ManagedWpfViewBase, ITrayView
    {
        private ITrayContent currentContent;

        public TrayView()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Topmost = true;
            SizeToContent = SizeToContent.WidthAndHeight;
        }

        public ITrayContent CurrentContent
        {
            get { return currentContent; }
            set
            {
                currentContent = value;
                // The field keeps the typed content, while Content puts it into the window.
                Content = value;
            }
        }

        public Point TopLeft
        {
            get { return new Point(Left, Top); }
            set
            {
                Left = value.X;
                Top = value.Y;
            }
        }
    }
}
