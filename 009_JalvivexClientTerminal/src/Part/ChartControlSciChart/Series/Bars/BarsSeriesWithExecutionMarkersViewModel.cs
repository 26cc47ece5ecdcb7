/*
 * Extends the bars series view model with an execution-marker annotation block that is drawn
 * alongside the bars and tied to the series' loading cycle. The block is built once in the
 * constructor and exposed through AdditionalAnnotations, after any annotations from the base
 * class. Each load start stops the block, and it is restarted only when a load ends successfully,
 * so after a failed load it stays stopped until a later load succeeds. Disposal releases the block
 * before the base view model.
 */
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.MarketSchedule.Cache;
using Jalvivex.ClientApi.Data.NewHistory.Ohlc;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Block;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Executions;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Time;
using Jalvivex.Risks.TraderState;
using NLog;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars
{
    public abstract class BarsSeriesWithExecutionMarkersViewModel : BarsSeriesViewModel
    {
        private readonly ExecutionsAnnotationBlock executionMarkers;

        protected BarsSeriesWithExecutionMarkersViewModel(IContextCheckingInterceptor uiContextChecker
            , IContextCheckingInterceptor backgroundContextChecker
            , BarsSeriesSettings settings
            , PanelLayerContext context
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
            : base(uiContextChecker, backgroundContextChecker, settings, context, dataManager, marketScheduleCacheManager, timeService, symbolsService)
        {
            // The block is created here from the panel context's dispatcher and chart settings
            // plus this view model, so it already exists before any loading event can call Start
            // or Stop on it.
            executionMarkers = ExecutionsAnnotationBlock.Create(context.Dispatcher, context.ChartSettings, 2000, this, level1Provider, executionServiceRouter, segmentInfoProvider, tradeStateProvider, currentUserService, resetExecutionService);
        }

        public static BarsSeriesWithExecutionMarkersViewModel Create(BarsSeriesSettings settings, PanelLayerContext context, IHistoryDataManager dataManager, IMarketScheduleCacheManager marketScheduleCacheManager, ITimeService timeService, ILevel1PushProvider level1Provider, IExecutionServiceRouter executionServiceRouter, ISegmentInfoProvider segmentInfoProvider, ITradeStateProvider tradeStateProvider, ICurrentUserService currentUserService, ISymbolsService symbolsService, IResetExecutionService resetExecutionService)
        {

            // The class is abstract with a protected constructor, so instances come only through
            // ContextCheckingProxyCreator, which is given the UI and background interfaces. The
            // two context-checking interceptors that the constructor requires are not among the
            // arguments passed here.
            return ContextCheckingProxyCreator.Instance.Create<BarsSeriesWithExecutionMarkersViewModel, IAbstractSeriesViewModelUI<DateTime, OhlcDataPoint>, IAbstractSeriesViewModelBg<DateTime, OhlcDataPoint>>(settings, context, dataManager, marketScheduleCacheManager, timeService, level1Provider, executionServiceRouter, segmentInfoProvider, tradeStateProvider, currentUserService, symbolsService, resetExecutionService);
        }

        public override IEnumerable<AnnotationBlock> AdditionalAnnotations
        {
            get
            {
                return base.AdditionalAnnotations.Concat(new[] { executionMarkers });
            }
        }

        protected override void RaiseStoppedLoading(bool success)
        {
            // On success the markers are started before the base class raises its own
            // stopped-loading notification. On failure they stay in the stopped state set at load
            // start.
            if (success)
            {
                executionMarkers.Start();
            }

            base.RaiseStoppedLoading(success);
        }

        protected override void RaiseStartedLoading()
        {
            // The markers are stopped before the base class announces the new load, so they do not
            // stay active while the bars are reloading.
            executionMarkers.Stop();

            base.RaiseStartedLoading();
        }

        public override void Dispose()
        {
            // The marker block is disposed first, while the base view model it was given is still
            // intact.
            executionMarkers.Dispose();

            base.Dispose();
        }
    }
}
