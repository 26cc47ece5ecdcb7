/*
 * UI-side chart settings that expose the panels as a bindable settings list instead of the
 * backend's plain List and HasValue flags.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings
{
    public interface IChartSettingsFrontend : IChartSettings, ISettings
    {
        ISettingsBindingList<PanelSettings> Panels { get; }
    }
}
