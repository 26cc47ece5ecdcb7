/*
 * Backend form of the info panel settings, which adds a HasValue flag beside each of its two
 * values.
 */
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.InfoPanelControl
{
    public interface IInfoPanelControlSettingsBackend : IInfoPanelControlSettings, ISettingsBackend
    {
        bool SizeUnitsHasValue { get; set; }
        bool ShowFractionalLotsHasValue { get; set; }
    }
}
