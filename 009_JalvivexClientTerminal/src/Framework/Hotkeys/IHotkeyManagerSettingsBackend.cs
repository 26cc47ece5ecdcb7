/*
 * Storage-side hotkey settings: the bindings as a replaceable List of HotkeyBindingItem, with
 * BindingsHasValue beside it.
 */
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys
{
    public interface IHotkeyManagerSettingsBackend 
        : IHotkeyManagerSettings, ISettingsBackend, ISavable
    {
        List<HotkeyBindingItem> Bindings { get; set; }
        bool BindingsHasValue { get; set; }
    }
}
