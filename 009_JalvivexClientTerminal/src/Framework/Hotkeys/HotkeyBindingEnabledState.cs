/*
 * Binding states with implicit values 0 to 2: Disabled, Conflicted and Enabled.
 */
namespace Jalvivex.ClientTerminal.Framework.Hotkeys
{
    public enum HotkeyBindingEnabledState
    {
        Disabled,
        Conflicted,
        Enabled
    }
}
