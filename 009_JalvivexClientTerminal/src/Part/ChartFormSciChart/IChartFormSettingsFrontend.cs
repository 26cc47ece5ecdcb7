/*
 * UI-side chart form settings that can also serve as linkable-window presenter settings. They hold
 * the frontend settings of the position row, info panel, chart and order entry controls, which
 * match the backend's four children one for one.
 */
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartOrderEntryControl;
using Jalvivex.ClientTerminal.Part.InfoPanelControl;
using Jalvivex.ClientTerminal.Part.PositionRowControl;

namespace Jalvivex.ClientTerminal.Part.ChartFormSciChart
{
    public interface IChartFormSettingsFrontend : IChartFormSettings,
                                                  ISettings,
                                                  ILinkableWindowPresenterSettingsFrontend
    {
        IPositionRowControlSettingsFrontend PositionRowControlSettings { get; set; }
        IInfoPanelControlSettingsFrontend InfoPanelControlSettings { get; set; }

        /// <summary>
        /// Unlike the Panels list inside the chart settings, which is get-only, each of these four
        /// children can be replaced.
        /// </summary>
        IChartSettingsFrontend ChartSettings { get; set; }

        IChartOrderEntrySettingsFrontend ChartOrderEntrySettings { get; set; }
    }
}
