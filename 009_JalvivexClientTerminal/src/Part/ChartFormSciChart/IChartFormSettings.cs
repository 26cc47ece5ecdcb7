/*
 * Two visibility flags, one for the chart form's settings panel and one for its order panel.
 */
namespace Jalvivex.ClientTerminal.Part.ChartFormSciChart
{
    public interface IChartFormSettings
    {
        bool SettingsPanelVisible { get; set; }
        bool OrderPanelVisible { get; set; }
    }
}
