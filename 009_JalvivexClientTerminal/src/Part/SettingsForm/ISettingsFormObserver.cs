namespace Jalvivex.ClientTerminal.Part.SettingsForm
{
    /// <summary>
    /// The presenter of the hotkeys window: its view calls nothing back.
    /// </summary>
    public interface ISettingsFormObserver
    {
    }
}
