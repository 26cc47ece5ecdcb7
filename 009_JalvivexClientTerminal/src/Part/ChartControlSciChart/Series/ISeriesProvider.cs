/*
 * Factory for series view models. SupportsSettings checks a settings object, and GetSeries returns
 * a series for a panel context, optionally with a parent provider. GetDataProviderParameters maps
 * settings to data provider parameters.
 */
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.Common.Data.Generic.Provider;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series
{
    public interface ISeriesProvider
    {
        bool SupportsSettings(ISeriesSettings seriesSettings);
        ISeriesViewModel GetSeries(ISeriesSettings seriesSettings, PanelLayerContext context);
        ISeriesViewModel GetSeries(ISeriesSettings seriesSettings, PanelLayerContext context, ISeriesProvider parent);
        IDataProviderParameters GetDataProviderParameters(ISeriesSettings seriesSettings);

    }
}
