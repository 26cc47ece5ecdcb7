using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.CoverPositionsPanel
{
    /// <summary>
    /// Cover panel settings as the panel reads them, inheriting unset values from the parent.
    /// </summary>
    public interface ICoverPositionsPanelSettingsFrontend : ICoverPositionsPanelSettings, ISettings
    {
    }
}
