using System;
using System.Runtime.InteropServices;
using Jalvivex.ClientTerminal.Framework.Manager.Views;

namespace Jalvivex.ClientTerminal.Framework.Manager
{
    /// <summary>
    /// Flashes a window's caption and taskbar button until the window comes to the foreground.
    /// </summary>
    public class ForceWindowBlinker
    {
        /// <summary>
        /// FlashWindowEx flags. FLASHW_ALL flashes both the caption and the taskbar button.
        /// FLASHW_TIMERNOFG keeps flashing until the window comes to the foreground.
        /// </summary>
        private const uint FLASHW_ALL = 3, FLASHW_TIMERNOFG = 12;

        private readonly IWindowOperations window;

        public ForceWindowBlinker(IWindowOperations window)
        {
            this.window = window;
        }

        public void FlashApplicationWindow()
        {
            // cbSize must hold the struct size. dwTimeout stays zero, which FlashWindowEx takes as
            // the default cursor blink rate.
            var info = new FLASHWINFO
            {
                cbSize = (uint)Marshal.SizeOf(typeof(FLASHWINFO)),
                hwnd = this.window.CachedHandle,
                dwFlags = FLASHW_ALL | FLASHW_TIMERNOFG,
                uCount = uint.MaxValue
            };
            FlashWindowEx(ref info);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        [DllImport("user32.dll")]
        private static extern bool FlashWindowEx(ref FLASHWINFO pwfi);
    }
}
