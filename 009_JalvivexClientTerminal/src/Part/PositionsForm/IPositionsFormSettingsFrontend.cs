/*
 * Frontend positions form settings: the shared form values plus ISettings and linkable window
 * presenter settings. The backend's five nested parts appear here in frontend form: two grids, two
 * totals rows and the cover positions panel.
 */
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.CoverPositionsPanel;
using Jalvivex.ClientTerminal.Part.PositionsControl;
using Jalvivex.ClientTerminal.Part.TotalPositionRowControl;

namespace Jalvivex.ClientTerminal.Part.PositionsForm
{
    public interface IPositionsFormSettingsFrontend : IPositionsFormSettings, ISettings, ILinkableWindowPresenterSettingsFrontend
    {
        IPositionsControlSettingsFrontend AllPositionsGridSettings { get; set; }
        IPositionsControlSettingsFrontend OpenPositionsGridSettings { get; set; }
        ITotalPositionRowControlSettingsFrontend AllPositionsTotalsRowControlSettings { get; set; }
        ITotalPositionRowControlSettingsFrontend OpenPositionsTotalsRowControlSettings { get; set; }
        ICoverPositionsPanelSettingsFrontend CoverPositionsPanelSettings { get; set; }
    }
}
