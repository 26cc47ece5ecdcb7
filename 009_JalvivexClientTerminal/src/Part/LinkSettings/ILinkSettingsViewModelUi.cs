namespace Jalvivex.ClientTerminal.Part.LinkSettings
{
    /// <summary>
    /// The calls of LinkSettingsViewModel that run on the UI thread: none so far.
    /// </summary>
    public interface ILinkSettingsViewModelUi
    {
    }

    /// <summary>
    /// The calls of LinkSettingsViewModel that run on its background thread: none so far.
    /// </summary>
    public interface ILinkSettingsViewModelBg
    {
    }
}
