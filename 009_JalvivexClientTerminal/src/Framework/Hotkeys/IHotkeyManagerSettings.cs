namespace Jalvivex.ClientTerminal.Framework.Hotkeys
{
    /// <summary>
    /// Common base of the hotkey manager's backend and frontend settings; each side declares its
    /// own Bindings list.
    /// </summary>
    public interface IHotkeyManagerSettings
    {
    }
}
