/*
 * Win32 hWndInsertAfter values that place a window in the z-order.
 */
using System;

namespace Jalvivex.ClientTerminal.Framework.Manager.Views {
    [Flags]
    public enum SpecialWindowHandles {
        HWND_TOP = 0,
        HWND_BOTTOM = 1,
        HWND_TOPMOST = -1,
        HWND_NOTOPMOST = -2
    }
}
