namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings
{
    /// <summary>
    /// Settings of the series a VWAP indicator reads: they mirror a bars series.
    /// </summary>
    public interface IVwapParentSeriesSettings : IAggregatedMarketDataSeriesSettings
    {
    }
}
