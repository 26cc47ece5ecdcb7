using System;

namespace Jalvivex.ClientTerminal.Framework.Manager.Views
{
    /// <summary>
    /// Names the window that was added, removed, moved to the top or made the main one.
    /// </summary>
    public class WindowChangedEventArgs : EventArgs
    {
        public WindowChangedEventArgs(IManagedPresenter window)
        {
            this.Window = window;
        }

        public IManagedPresenter Window { get; }
    }

    /// <summary>
    /// Carries the whole new window order, topmost first.
    /// </summary>
    public class WindowOrderResetEventArgs : EventArgs
    {
        public WindowOrderResetEventArgs(IManagedPresenter[] newOrder)
        {
            this.NewOrder = newOrder;
        }

        public IManagedPresenter[] NewOrder { get; }
    }

    /// <summary>
    /// Raised before HotkeyPressed; setting Handled stops the key from being raised as a hotkey.
    /// </summary>
    public class PreviewHotkeyEventArgs : EventArgs
    {
        public PreviewHotkeyEventArgs(System.Windows.Forms.Keys keyData)
        {
            this.KeyData = keyData;
        }

        public System.Windows.Forms.Keys KeyData { get; }

        public bool Handled { get; set; }
    }
}
