using Jalvivex.ClientTerminal.Framework.Settings.Collection;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings
{
    /// <summary>
    /// Series settings that also carry the ticker the series takes its data from.
    /// </summary>
    public interface ITickerSeriesSettings : ISettingsBindingListMember, ISeriesSettings
    {
        /// <summary>
        ///     Name of the ticker for the series.
        /// </summary>
        string Ticker { get; set; }
    }
}
