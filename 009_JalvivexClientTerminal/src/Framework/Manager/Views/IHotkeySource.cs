/*
 * Hotkey event sources; the filterable variant adds a separate preview event carrying
 * PreviewHotkeyEventArgs.
 */
using System;

namespace Jalvivex.ClientTerminal.Framework.Manager.Views {
    public interface IHotkeySource {
        event HotkeyPressedEventHandler HotkeyPressed;
    }

    public interface IFilterableHotkeySource : IHotkeySource {
        event EventHandler<PreviewHotkeyEventArgs> PreviewHotkeyPressed;
    }
}
