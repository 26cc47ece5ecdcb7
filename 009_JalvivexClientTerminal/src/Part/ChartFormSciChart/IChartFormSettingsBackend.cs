/*
 * Storage-side chart form settings. Each of the two panel-visibility flags gets a HasValue
 * companion. The nested position row, info panel, chart and order entry settings are held as their
 * own backend interfaces.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartOrderEntryControl;
using Jalvivex.ClientTerminal.Part.InfoPanelControl;
using Jalvivex.ClientTerminal.Part.PositionRowControl;

namespace Jalvivex.ClientTerminal.Part.ChartFormSciChart
{
    public interface IChartFormSettingsBackend : IChartFormSettings, ISettingsBackend
    {
        IPositionRowControlSettingsBackend PositionRowControlSettings { get; set; }
        IInfoPanelControlSettingsBackend InfoPanelControlSettings { get; set; }

        bool SettingsPanelVisibleHasValue { get; set; }
        bool OrderPanelVisibleHasValue { get; set; }

        /// <summary>
        /// The chart settings nested here carry their own per-setting HasValue flags.
        /// </summary>
        IChartSettingsBackend ChartSettings { get; set; }

        IChartOrderEntrySettingsBackend ChartOrderEntrySettings { get; set; }
    }
}
