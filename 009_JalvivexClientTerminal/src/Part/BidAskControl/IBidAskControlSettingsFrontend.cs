using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.BidAskControl
{
    /// <summary>
    /// Settings as the control reads them, inheriting unset values from the parent.
    /// </summary>
    public interface IBidAskControlSettingsFrontend : IBidAskControlSettings, ISettings
    {
    }
}
