using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.ChartOrderEntryControl
{
    /// <summary>
    /// Bindable form of the chart order entry settings.
    /// </summary>
    public interface IChartOrderEntrySettingsFrontend : IChartOrderEntrySettings, ISettings
    {
    }
}
