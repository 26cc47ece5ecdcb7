/*
 * Serves volumes series to the aggregator: it accepts only VolumesSeriesSettings and builds view
 * models and provider parameters by passing the services stored at construction to
 * VolumesSeriesViewModel's static methods.
 */
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.MarketSchedule.Cache;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Time;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Volumes
{
    public class VolumesSeriesProvider : AbstractSeriesProvider
    {
        private readonly IHistoryDataManager dataManager;
        private readonly IMarketScheduleCacheManager marketScheduleCacheManager;
        private readonly ITimeService timeService;
        private readonly ISymbolsService symbolsService;

        public VolumesSeriesProvider(ISeriesProviderAggregator aggregator, IHistoryDataManager dataManager, IMarketScheduleCacheManager marketScheduleCacheManager, ITimeService timeService, ISymbolsService symbolsService)
            : base(aggregator)
        {
            this.dataManager = dataManager;
            this.marketScheduleCacheManager = marketScheduleCacheManager;
            this.timeService = timeService;
            this.symbolsService = symbolsService;
        }

        public override bool SupportsSettings(ISeriesSettings seriesSettings)
        {
            // The is test also accepts subclasses of VolumesSeriesSettings.
            return seriesSettings is VolumesSeriesSettings;
        }

        public override ISeriesViewModel GetSeries(ISeriesSettings seriesSettings, PanelLayerContext context, ISeriesProvider parent)
        {
            // Context is checked here, before the settings go through AssertSettings.
            if (context == null) throw new System.ArgumentNullException("context");

            // The parent provider is not used; every volumes series is built by this provider
            // itself.
            return VolumesSeriesViewModel.Create(AssertSettings<VolumesSeriesSettings>(seriesSettings), context, dataManager, marketScheduleCacheManager, timeService, symbolsService);
        }

        public override Common.Data.Generic.Provider.IDataProviderParameters GetDataProviderParameters(ISeriesSettings seriesSettings)
        {
            // Needs no context or services, so parameters can be computed without creating a view
            // model.
            return VolumesSeriesViewModel.GetDataProviderParameters(AssertSettings<VolumesSeriesSettings>(seriesSettings));
        }
    }
}
