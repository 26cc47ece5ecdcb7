namespace Jalvivex.ClientApi.Data.NewHistory.MktStateFilteringOhlcv
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Jalvivex.ClientApi.Data.MarketSchedule.Cache;
    using Jalvivex.ClientApi.Data.NewHistory.MktStateFiltering;
    using Jalvivex.ClientApi.Data.NewHistory.Ohlcv;
    using Jalvivex.Common.Data.Generic.Provider.Request;
    using Jalvivex.Common.Data.History.Ohlcv;
    using Jalvivex.Common.Transport.Bus;
    using Jalvivex.Common.Transport.Tcp.Messages.Data;

    /// <summary>
    /// Bar and print filter that drops points falling in the market phases listed in the settings,
    /// and holds each server response until the market schedule covering the requested range has
    /// arrived.
    /// </summary>
    public class MktStateFilteringOhlcvDataProvider : BaseOhlcvDataProvider<MktStateFilteringOhlcvProviderSettings>
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private const int ScheduleWaitTimeoutMs = 30 * 1000;

        private readonly IMarketScheduleCache scheduleCache;
        /// <summary>
        /// Indexed by TradeScheduleEventUtil.GetIndex, so a phase check is one array lookup;
        /// entries stay false for phases not chosen in settings.
        /// </summary>
        private readonly bool[] phasesToFilter = new bool[TradeScheduleEventUtil.Count];
        private readonly object requestIdCacheSync = new object();

        /// <summary>
        /// Holds one schedule wait handle per request id, added when the request is sent and
        /// removed when its response arrives; guarded by requestIdCacheSync.
        /// </summary>
        private readonly Dictionary<Guid, WaitHandle> requestIdToScheduleHandle =
            new Dictionary<Guid, WaitHandle>();

        public MktStateFilteringOhlcvDataProvider(
            MktStateFilteringOhlcvProviderSettings settings,
            IBus bus,
            IDataService dataService,
            ILevel1PushProvider level1Provider,
            Common.Data.Subscription.Delayed.IDelayedUnsubscriptionManager unsubscriptionManager,
            IMarketScheduleCacheManager scheduleCacheManager,
            Common.Time.ITimeService timeService,
            ISymbolsService symbolsService,
            Common.Service.IResponseService responseService)
            : base(settings, bus, dataService, level1Provider, unsubscriptionManager, timeService, symbolsService, responseService)
        {
            this.scheduleCache = scheduleCacheManager.GetCache(this.Market);
            foreach (var eventType in settings.EventTypes)
            {
                // Duplicate event types in settings only set the same flag twice.
                this.phasesToFilter[TradeScheduleEventUtil.GetIndex(eventType)] = true;
            }
        }

        /// <summary> Checks if bar with specified X (timestamp) can be skipped without recording. We skip bars if market was closed at the starting time of this bar. </summary>
        protected virtual bool SkipNonAggregatedPoint(DateTime dataPointX)
        {
            // A time with no known phase yields null and the print is kept.
            var phase = this.scheduleCache.GetPhase(dataPointX);
            return phase.HasValue && this.phasesToFilter[TradeScheduleEventUtil.GetIndex(phase.Value.Type)];
        }

        /// <summary> Checks if bar with specified X (timestamp) can be skipped without recording. We skip bars if market was closed for whole period under this bar. </summary>
        protected virtual bool SkipPoint(DateTime dataPointX)
        {
            // Epsilon keeps the range inside this bar so the next bar's start phase is not
            // counted.
            var phases = this.scheduleCache.GetPhases(dataPointX, dataPointX + this.AggregationInterval - Epsilon);
            // With no schedule known for the interval the bar is kept, so filtering never hides
            // data just because the schedule is missing.
            if (phases == null || phases.Length == 0)
            {
                return false;
            }

            // One phase outside the filter set is enough to keep the bar; it is dropped only if
            // every phase under it is filtered.
            return phases.All(phase => this.phasesToFilter[TradeScheduleEventUtil.GetIndex(phase.Type)]);
        }

        /// <summary> Checks if bar can be skipped without recording. We skip bars if market closed </summary>
        protected override bool IgnoreBar(BarChart bar)
        {
            // Bars use the whole-interval check, while prints below use only the phase at their
            // own instant.
            return base.IgnoreBar(bar) || this.SkipPoint(bar.Time);
        }

        /// <summary> Checks if price can be skipped without recording. We skip bars if market closed </summary>
        protected override bool IgnorePrint(MarketPrint marketPrint)
        {
            return base.IgnorePrint(marketPrint) || this.SkipNonAggregatedPoint(marketPrint.Time);
        }

        protected override void OnServerRequestSent(DataRequest<DateTime, OhlcvDataPoint> dataRequest)
        {
            base.OnServerRequestSent(dataRequest);
            var start = dataRequest.RequestedStart;
            var end = dataRequest.RequestedEnd;

            // compare local market time and requested end. If it's in future and more than 7 days - do not wait schedule
            // 7 days is enough for data active day in 24x7 markets and enough for schedule buffer on server.
            const int WaitDaysSupport24x7 = 7;
            // True when the requested end is less than 7 days before market-local now, which
            // includes any end in the future; then the schedule is requested open-ended.
            var isMeasureInFuture = (Common.MarketDateTime.MarketTimeZones.ConvertUtcToLocalMarketTime(this.TimeService.GetUtcTime(), this.Market) - end).TotalDays < WaitDaysSupport24x7;
            // A null end asks the cache for an open-ended range, so the server's schedule buffer
            // covers ongoing days.
            var handleFuture = this.scheduleCache.EnsureTimeInterval(start, isMeasureInFuture ? null : (DateTime?)end);

            lock (this.requestIdCacheSync)
            {
                // Add throws if the same request id is sent twice before its response.
                this.requestIdToScheduleHandle.Add(dataRequest.RequestId, handleFuture);
            }
        }

        protected override void OnGotServerResponse(DataRequest<DateTime, OhlcvDataPoint> dataRequest)
        {
            base.OnGotServerResponse(dataRequest);
            WaitHandle handleFuture;
            lock (this.requestIdCacheSync)
            {
                if (!this.requestIdToScheduleHandle.TryGetValue(dataRequest.RequestId, out handleFuture))
                {
                    // A response whose request was never recorded, or was already handled, is
                    // passed through without waiting.
                    return;
                }

                // Removed inside the lock so a request id is waited on at most once.
                this.requestIdToScheduleHandle.Remove(dataRequest.RequestId);
            }

            if (handleFuture != null)
            {
                // wait for schedule and show warning if timeout occured
                if (!handleFuture.WaitOne(ScheduleWaitTimeoutMs))
                {
                    logger.Warn(
                        "Market schedule for {0} wasn't received due to timeout {1}ms",
                        this.Market, ScheduleWaitTimeoutMs);
                }
            }
        }
    }
}
