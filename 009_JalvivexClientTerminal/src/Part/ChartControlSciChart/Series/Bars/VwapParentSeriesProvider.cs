/*
 * Supplies the VWAP parent series. It accepts only VwapParentSeriesSettings and builds
 * VwapSeriesViewModel instances from its four stored services. Data provider parameters come from
 * VwapSeriesViewModel's static helper and need no context.
 */
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.MarketSchedule.Cache;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Time;
using NLog;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars
{
    public class VwapParentSeriesProvider : AbstractSeriesProvider
    {
        private readonly IHistoryDataManager dataManager;
        private readonly IMarketScheduleCacheManager marketScheduleCacheManager;
        private readonly ITimeService timeService;
        private readonly ISymbolsService symbolsService;
        /// <summary>
        /// This logger is used only to record a missing context in GetSeries.
        /// </summary>
        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        public VwapParentSeriesProvider(ISeriesProviderAggregator aggregator
            , IHistoryDataManager dataManager
            , IMarketScheduleCacheManager marketScheduleCacheManager
            , ITimeService timeService
            , ISymbolsService symbolsService
            ) : base(aggregator)
        {
            this.dataManager = dataManager;
            this.marketScheduleCacheManager = marketScheduleCacheManager;
            this.timeService = timeService;
            this.symbolsService = symbolsService;
        }

        public override bool SupportsSettings(ISeriesSettings seriesSettings)
        {
            // A null argument, or any other settings type, returns false.
            return seriesSettings is VwapParentSeriesSettings;
        }

        public override ISeriesViewModel GetSeries(ISeriesSettings seriesSettings, PanelLayerContext context, ISeriesProvider parent)
        {
            // Unlike BarsSeriesProvider, a null context does not throw. It is logged together with
            // the settings and parent, and the same null is then passed on to
            // VwapSeriesViewModel.Create.
            if (context == null)
            {
                logger.Error("Context can't be null for seriesSettings: {0} parent: {1}", seriesSettings, parent);
            }
            // The parent appears only in the log message above and is not passed to the view
            // model.
            return VwapSeriesViewModel.Create(AssertSettings<VwapParentSeriesSettings>(seriesSettings), context, dataManager, marketScheduleCacheManager, timeService, symbolsService);
        }

        public override IDataProviderParameters GetDataProviderParameters(ISeriesSettings seriesSettings)
        {
            return VwapSeriesViewModel.GetDataProviderParameters(AssertSettings<VwapParentSeriesSettings>(seriesSettings));
        }
    }
}
