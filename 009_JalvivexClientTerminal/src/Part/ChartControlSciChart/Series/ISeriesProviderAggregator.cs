/*
 * Series provider that also registers other providers and checks whether one is registered through
 * HasProvider.
 */
namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series
{
    public interface ISeriesProviderAggregator : ISeriesProvider
    {
        void RegisterSeriesProvider(ISeriesProvider seriesProvider);
        bool HasProvider(ISeriesProvider seriesProvider);
    }
}
