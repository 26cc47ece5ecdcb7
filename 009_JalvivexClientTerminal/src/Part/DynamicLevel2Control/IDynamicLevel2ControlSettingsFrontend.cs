using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
    /// <summary>
    /// Settings as the control reads them, inheriting unset values from the parent.
    /// </summary>
    public interface IDynamicLevel2ControlSettingsFrontend : IDynamicLevel2ControlSettings, ISettings
    {
    }
}
