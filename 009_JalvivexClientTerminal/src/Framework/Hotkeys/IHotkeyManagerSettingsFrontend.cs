/*
 * Binding-facing hotkey settings: the bindings come as a get-only ISettingsBindingList of
 * HotkeyBindingItem.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys
{
    public interface IHotkeyManagerSettingsFrontend
        : IHotkeyManagerSettings, ISettings
    {
        ISettingsBindingList<HotkeyBindingItem> Bindings { get; }
    }
}
