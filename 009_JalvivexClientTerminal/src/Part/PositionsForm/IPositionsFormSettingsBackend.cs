/*
 * Backend positions form settings. Each of the four base values gets a HasValue flag. The backend
 * settings of five nested parts are held here: a grid and a totals row for the all-positions tab,
 * the same pair for the open-positions tab, and the cover positions panel. The nested parts carry
 * no flags.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.CoverPositionsPanel;
using Jalvivex.ClientTerminal.Part.PositionsControl;
using Jalvivex.ClientTerminal.Part.TotalPositionRowControl;

namespace Jalvivex.ClientTerminal.Part.PositionsForm
{
    public interface IPositionsFormSettingsBackend: IPositionsFormSettings, ISettingsBackend
    {
        IPositionsControlSettingsBackend AllPositionsGridSettings { get; set; }
        IPositionsControlSettingsBackend OpenPositionsGridSettings { get; set; }
        ITotalPositionRowControlSettingsBackend AllPositionsTotalsRowControlSettings { get; set; }
        ITotalPositionRowControlSettingsBackend OpenPositionsTotalsRowControlSettings { get; set; }
        ICoverPositionsPanelSettingsBackend CoverPositionsPanelSettings { get; set; }
        bool OpenTabHasValue { get; set; }
        bool SizeUnitsHasValue { get; set; }
        bool FilterHasValue { get; set; }
        bool ShowFilterHasValue { get; set; }
    }
}
