/*
 * Supplies chart series for BarsSeriesSettings: the provider accepts only that settings type and
 * builds a bars view model with execution markers from the services it received at construction.
 * All ten services are stored unchanged and forwarded to
 * BarsSeriesWithExecutionMarkersViewModel.Create on every GetSeries call, so each series it builds
 * shares the same service instances. Data provider parameters come from the static
 * BarsSeriesViewModel helper rather than from a created series, so they can be computed before any
 * series exists.
 */
using System;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.MarketSchedule.Cache;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Time;
using Jalvivex.Risks.TraderState;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars
{
    public class BarsSeriesProvider : AbstractSeriesProvider
    {
        /// <summary>
        /// This class makes no calls on any of these services itself; they are kept only to be
        /// passed on to the view model.
        /// </summary>
        private readonly IHistoryDataManager dataManager;
        private readonly IMarketScheduleCacheManager marketScheduleCacheManager;
        private readonly ITimeService timeService;
        private readonly ILevel1PushProvider level1Provider;
        private readonly IExecutionServiceRouter executionServiceRouter;
        private readonly ISegmentInfoProvider segmentInfoProvider;
        private readonly ITradeStateProvider tradeStateProvider;
        private readonly ICurrentUserService currentUserService;
        private readonly ISymbolsService symbolsService;
        private readonly IResetExecutionService resetExecutionService;

        public BarsSeriesProvider(ISeriesProviderAggregator aggregator
            , IHistoryDataManager dataManager
            , IMarketScheduleCacheManager marketScheduleCacheManager
            , ITimeService timeService
            , ILevel1PushProvider level1Provider
            , IExecutionServiceRouter executionServiceRouter
            , ISegmentInfoProvider segmentInfoProvider
            , ITradeStateProvider tradeStateProvider
            , ICurrentUserService currentUserService
            , ISymbolsService symbolsService
            , IResetExecutionService resetExecutionService
            )
            : base(aggregator)
        {
            this.dataManager = dataManager;
            this.marketScheduleCacheManager = marketScheduleCacheManager;
            this.timeService = timeService;
            this.level1Provider = level1Provider;
            this.executionServiceRouter = executionServiceRouter;
            this.segmentInfoProvider = segmentInfoProvider;
            this.tradeStateProvider = tradeStateProvider;
            this.currentUserService = currentUserService;
            this.symbolsService = symbolsService;
            this.resetExecutionService = resetExecutionService;
        }

        /// <summary>
        /// A plain runtime type check: BarsSeriesSettings or any subclass matches, and a null
        /// argument returns false.
        /// </summary>
        public override bool SupportsSettings(ISeriesSettings seriesSettings)
        {
            return seriesSettings is BarsSeriesSettings;
        }

        public override ISeriesViewModel GetSeries(ISeriesSettings seriesSettings, PanelLayerContext context, ISeriesProvider parent)
        {
            // The null check runs before the settings are examined, so a null context throws even
            // when the settings are of the wrong type.
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }
            // The parent argument is not used here; each call builds a new view model from the
            // settings and the stored services.
            return BarsSeriesWithExecutionMarkersViewModel.Create(AssertSettings<BarsSeriesSettings>(seriesSettings), context, dataManager, marketScheduleCacheManager, timeService, level1Provider, executionServiceRouter, segmentInfoProvider, tradeStateProvider, currentUserService, symbolsService, resetExecutionService);
        }

        public override IDataProviderParameters GetDataProviderParameters(ISeriesSettings seriesSettings)
        {
            // This needs only the settings, with no context or view model.
            return BarsSeriesViewModel.GetDataProviderParameters(AssertSettings<BarsSeriesSettings>(seriesSettings));
        }
    }
}
