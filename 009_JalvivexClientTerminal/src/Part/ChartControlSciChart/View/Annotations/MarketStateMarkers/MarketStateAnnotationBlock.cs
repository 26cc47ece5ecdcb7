/*
 * Turns a market's trade schedule into a contiguous list of chart annotation phases for one ticker
 * and time range. The setters store the ticker, the time range and the filtered event types, then
 * raise UpdateRequired, which drops the current subscription and clears the items. Requests are
 * throttled by 50 ms, so a burst of setter calls triggers one reload. The reload subscribes to the
 * schedule cache, which pushes each container to Update through the UI resolver, where the phases
 * are rebuilt and copied into ItemCollection. Nothing loads while DeferUpdates is true, which is
 * its initial value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Jalvivex.ClientApi.Data.MarketSchedule.Cache;
using Jalvivex.ClientTerminal.Framework.Settings.Utils.Segmenting;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.Common.MarketDateTime;
using Jalvivex.Common.Threading;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Common.Utils;
using Jalvivex.ClientApi.Data.MarketSchedule;
using Jalvivex.ClientApi.Data.NewHistory.MktStateFiltering;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.MarketStateMarkers;

public abstract class MarketStateAnnotationBlock : IItemBlock<IAnnotationViewModel>, IMarketStateAnnotationBlockUI,
    IMarketStateAnnotationBlockBg, IDisposable
{
    private readonly IMarketScheduleCacheManager cacheManager;
    private readonly ObservableCollection<IAnnotationViewModel> itemCollection = new();
    private readonly IObservable<EventPattern<EventArgs>> dataLoadRequestAggregator;
    private readonly IDisposable dataLoadRequestSubscriptionHandle;
    private readonly IMarketStateAnnotationBlockUI uiResolver;
    private readonly IMarketStateAnnotationBlockBg backgroundResolver;
    private readonly IDisposable contextResolverHandle;
    private IDisposable dataSubscriptionHandle;

    /// <summary>
    /// Rebuilt from scratch on every Update and kept ordered by PhaseStart, with each phase ending
    /// where the next one begins.
    /// </summary>
    private readonly List<MarketStatePhase> marketStatePhases = new List<MarketStatePhase>();
    private string ticker;
    private MajorMarkets market;
    private DateTime? dataFrom;
    private DateTime? dataTo;
    /// <summary>
    /// Guards the creation and disposal of dataSubscriptionHandle, so a reload and an unsubscribe
    /// cannot interleave.
    /// </summary>
    private readonly object marketPhasesSync = new object();
    private bool deferUpdates = true;
    /// <summary>
    /// Holds one flag per schedule event type, indexed by TradeScheduleEventUtil.GetIndex; true
    /// marks a type to filter.
    /// </summary>
    private bool[] phasesToFilter = new bool[TradeScheduleEventUtil.Count];

    protected MarketStateAnnotationBlock(IContextCheckingInterceptor uiContextChecker,
        IContextCheckingInterceptor backgroundContextChecker, IMarketScheduleCacheManager cacheManager,
        IDispatcherProvider uiDispatcher)
    {
        this.cacheManager = cacheManager;

        contextResolverHandle = ContextResolutionUtil
            .SetupContextResolution<MarketStateAnnotationBlock, IMarketStateAnnotationBlockUI,
                IMarketStateAnnotationBlockBg>(uiDispatcher, this, uiContextChecker, backgroundContextChecker,
                out uiResolver, out backgroundResolver);

        dataLoadRequestAggregator =
            Observable.FromEventPattern<EventHandler, EventArgs>(h => UpdateRequired += h, h => UpdateRequired -= h);

        // Throttle forwards a request only after 50 ms pass with no further request, so SetTicker
        // followed at once by SetTime causes a single ReloadData.
        dataLoadRequestSubscriptionHandle = dataLoadRequestAggregator.Throttle(TimeSpan.FromMilliseconds(50))
            .Subscribe(OnUpdateDataAggregatedRequest);
    }

    /// <summary>
    /// The abstract block is not constructed directly; the proxy creator builds the instance from
    /// the cache manager and the UI dispatcher.
    /// </summary>
    public static MarketStateAnnotationBlock Create(IMarketScheduleCacheManager cacheManager,
        IDispatcherProvider uiDispatcher)
    {
        return
            ContextCheckingProxyCreator.Instance
                .Create<MarketStateAnnotationBlock, IMarketStateAnnotationBlockUI, IMarketStateAnnotationBlockBg>(
                    new object[] { cacheManager, uiDispatcher });
    }

    public ObservableCollection<IAnnotationViewModel> ItemCollection => itemCollection;

    public bool DeferUpdates
    {
        set
        {
            // True only on a switch from deferred to live, so setting false while already false,
            // or setting true, does not request a reload.
            var previousValue = deferUpdates && !value;
            deferUpdates = value;
            if (previousValue)
                OnUpdateRequired();
        }
    }

    public void SetTicker(string ticker)
    {
        this.ticker = ticker;
        market = SymbolUtils.GetMarket(ticker);
        OnUpdateRequired();
    }

    public void SetTime(DateTime dataFrom, DateTime? dataTo)
    {
        this.dataFrom = dataFrom;
        this.dataTo = dataTo;
        OnUpdateRequired();
    }

    public void SetFilteredPhases(IEnumerable<TradeScheduleEventType> filteredEventTypes)
    {
        // A fresh array replaces the old flags, so types left out of the new set are no longer
        // filtered; an empty set turns filtering off, and a duplicate just sets the same flag
        // again.
        phasesToFilter = new bool[TradeScheduleEventUtil.Count];
        foreach (var eventType in filteredEventTypes)
            phasesToFilter[TradeScheduleEventUtil.GetIndex(eventType)] = true;

        OnUpdateRequired();
    }

    event EventHandler UpdateRequired;

    protected virtual void OnUpdateRequired()
    {
        if (deferUpdates)
            return;

        // The old subscription is disposed and the items are cleared before listeners are told, so
        // stale schedule data is not shown while the throttled reload waits.
        backgroundResolver.Unsubscribe();
        uiResolver.DoClear();

        var requestReloadHandler = UpdateRequired;
        if (requestReloadHandler != null)
            requestReloadHandler(this, EventArgs.Empty);
    }

    private void OnUpdateDataAggregatedRequest(EventPattern<EventArgs> e)
    {
        ReloadData();
    }

    private void ReloadData()
    {
        // Without a start time or a ticker there is nothing to request, and the block stays empty
        // until both are set.
        if (dataFrom == null || ticker == null)
            return;

        lock (marketPhasesSync)
        {
            var cache = cacheManager.GetCache(market);
            // The start is converted to market time and cut to its date, so the first day's events
            // from midnight are requested; the end keeps its time of day, and a null end is passed
            // on as null.
            dataSubscriptionHandle = cache.GetEventsAndUpdates(SymbolUtils.GetMarket(ticker),
                MarketTimeZones.ConvertLocalTimeToMarketTime(dataFrom.Value, market).Date,
                dataTo == null ? (DateTime?)null : MarketTimeZones.ConvertLocalTimeToMarketTime(dataTo.Value, market),
                uiResolver.Update);
        }
    }

    public void Clear()
    {
        uiResolver.DoClear();
    }

    public virtual void DoClear()
    {
        itemCollection.Clear();
    }

    /// <summary>
    /// Reached as the cache callback through the UI resolver; each container is treated as a full
    /// replacement, so both lists are emptied first.
    /// </summary>
    void IMarketStateAnnotationBlockUI.Update(MarketScheduleContainer container)
    {
        marketStatePhases.Clear();
        itemCollection.Clear();

        GenerateAnnotationList(container.TradeScheduleEvents, container.Market);

        foreach (var item in marketStatePhases)
            itemCollection.Add(item);
    }

    private void GenerateAnnotationList(IEnumerable<TradeScheduleEvent> schedule, MajorMarkets requestedMarket)
    {
        // Events are processed in time order, so after the first event most fall into the append
        // branch, and the other branches handle times at or before the last start.
        foreach (
            var scheduleEvent in schedule.OrderBy(s => s.Time).ToList())
        {
            var currentEvent = scheduleEvent;
            var localTime = MarketTimeZones.ConvertUtcToLocalMarketTime(currentEvent.Time, requestedMarket);

            // A filtered event keeps its time and still splits the timeline, but its type is
            // replaced with the cast value, so the phase does not carry the original type.
            if (phasesToFilter[TradeScheduleEventUtil.GetIndex(currentEvent.Type)])
                currentEvent = new TradeScheduleEvent((TradeScheduleEventType)(-9999), currentEvent.Time);

            // Example: local events at 09:00, 12:00 and 17:00 give the phases 09:00–12:00 and
            // 12:00–17:00, then 17:00 up to four days after the current time, because the last
            // phase has no known end.
            if (marketStatePhases.Count == 0)
                marketStatePhases.Insert(0, new MarketStatePhase(localTime, DateTime.Now.AddDays(4), currentEvent));
            else if (localTime < marketStatePhases.Min(phase => phase.PhaseStart))
            {
                // An event that comes before every existing start gets a phase that ends where the
                // current first phase begins.
                var firstPhase = marketStatePhases[0];
                marketStatePhases.Insert(0, new MarketStatePhase(localTime, firstPhase.PhaseStart, currentEvent));
            }
            else if (localTime > marketStatePhases.Last().PhaseStart)
            {
                // Closing the previous last phase at the new time keeps the phases contiguous.
                marketStatePhases.Last().PhaseEnd = localTime;
                marketStatePhases.Insert(marketStatePhases.Count,
                    new MarketStatePhase(localTime, DateTime.Now.AddDays(4), currentEvent));
            }
            else
            {
                // Only a phase that strictly contains the time is split, so an event at exactly an
                // existing start matches no branch and adds no phase.
                var existingPhase =
                    marketStatePhases.FirstOrDefault(phase => phase.PhaseStart < localTime && phase.PhaseEnd > localTime);
                if (existingPhase != null)
                {
                    var index = marketStatePhases.IndexOf(existingPhase) + 1;
                    marketStatePhases.Insert(index, new MarketStatePhase(localTime, existingPhase.PhaseEnd, currentEvent));
                    existingPhase.PhaseEnd = localTime;
                }
            }
        }
    }

    public virtual void Unsubscribe()
    {
        // Shares the lock with ReloadData, and setting the handle to null makes a second call do
        // nothing.
        lock (marketPhasesSync)
        {
            if (dataSubscriptionHandle != null)
            {
                dataSubscriptionHandle.Dispose();
                dataSubscriptionHandle = null;
            }
        }
    }

    public virtual void Dispose()
    {
        // Releases the context resolution handle and the throttled reload subscription, then
        // disposes the schedule subscription through the background resolver.
        contextResolverHandle.Dispose();
        dataLoadRequestSubscriptionHandle.Dispose();
        backgroundResolver.Unsubscribe();
    }
}
