/*
 * Drives one subscription to a market's schedule: it first delivers a snapshot of the cached
 * phases for a time range, then forwards the cache's pushed updates once the subscription handle
 * asks for them. The constructor asks the cache to cover the range; if it already does, the
 * snapshot is handed over synchronously, otherwise a continuation on the returned wait handle
 * hands it over when the data arrives. Snapshot and updates both reach the caller's handler
 * wrapped in a container tagged with the market. Unsubscribing from the snapshot cancels a pending
 * continuation, and unsubscribing from updates detaches from the cache.
 */
using Jalvivex.ClientApi.Data.MarketSchedule.Cache;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Subscription;
using Jalvivex.Common.TradeSchedule;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientApi.Data.MarketSchedule
{
    public partial class MarketScheduleSubscriptionContext
    {
        private readonly IMarketScheduleCache scheduleCache;
        private readonly MajorMarkets market;
        private readonly Action<MarketScheduleContainer> updateHandler;

        private readonly DataSubscriptionHandle<MarketScheduleRequestResult, IEnumerable<TradeScheduleEvent>> subscriptionHandle;
        private readonly CancellationTokenSource cancellationRequestTokenSource;

        public MarketScheduleSubscriptionContext(IMarketScheduleCache scheduleCache, MajorMarkets market, DateTime snapshotStart, 
			DateTime? snapshotEnd, Action<MarketScheduleContainer> updateHandler)
        {
			if (scheduleCache == null) throw new ArgumentNullException(nameof(scheduleCache));

            this.scheduleCache = scheduleCache;
            this.market = market;
            this.updateHandler = updateHandler;

			// Handle events are wired before the interval is ensured, because the snapshot may be
			// handed over before this constructor returns.
			subscriptionHandle = new DataSubscriptionHandle<MarketScheduleRequestResult, IEnumerable<TradeScheduleEvent>>(HandleSnapshot, HandleUpdate);
            subscriptionHandle.UpdateSubscription += OnSubscriptionHandleUpdateSubscription;
            subscriptionHandle.Unsubscribed += OnSubscriptionHandleUnsubscribed;

            var handle = scheduleCache.EnsureTimeInterval(snapshotStart, snapshotEnd);
            if (handle == null)
            {
                // Null marks that no request is pending, so a later snapshot unsubscribe has
                // nothing to cancel.
                cancellationRequestTokenSource = null;

                OnRequestEnded(snapshotStart, snapshotEnd);
            }
            else
            {
                cancellationRequestTokenSource = new CancellationTokenSource();

                // Cancelling the token before the handle is signalled keeps the snapshot from
                // being delivered.
                handle.AsTask().ContinueWith(t =>
                {
                    OnRequestEnded(snapshotStart, snapshotEnd);
                }, cancellationRequestTokenSource.Token);
            }
        }

        private void OnSubscriptionHandleUpdateSubscription(object sender, EventArgs e)
        {
            // The cache's updates are followed only after the snapshot has been handed over.
            scheduleCache.OnUpdate += subscriptionHandle.HandleUpdate;
        }

        private void OnSubscriptionHandleUnsubscribed(object sender, DataUnsubscriptionEventArgs args)
        {
            // A snapshot unsubscribe only cancels a pending request; an update unsubscribe
            // detaches the handler that was added when updates were requested.
            if (args.UnsubscribeFromSnapshot)
                cancellationRequestTokenSource?.Cancel();
            else
                scheduleCache.OnUpdate -= subscriptionHandle.HandleUpdate;
        }

        private void OnRequestEnded(DateTime snapshotStart, DateTime? snapshotEnd)
        {
            // An open end is read up to DateTime.MaxValue. GetPhases can return null, which is
            // read as an empty collection.
            subscriptionHandle.HandleSnapshot(new MarketScheduleRequestResult(new Guid(),
                ToListOrEmpty(scheduleCache.GetPhases(snapshotStart, snapshotEnd ?? DateTime.MaxValue))));
        }

        private static List<T> ToListOrEmpty<T>(IEnumerable<T> source)
        {
            // Copies a non-null source into a new list; null becomes an empty list.
            return source == null ? new List<T>() : source.ToList();
        }

        private void HandleSnapshot(MarketScheduleRequestResult marketSchedule)
        {
            HandleScheduleEvent(marketSchedule.Events);
        }

        private void HandleUpdate(IEnumerable<TradeScheduleEvent> scheduleEvents)
        {
            HandleScheduleEvent(scheduleEvents);
        }

        private void HandleScheduleEvent(IEnumerable<TradeScheduleEvent> scheduleEvents)
        {
            var update = new MarketScheduleContainer(market, scheduleEvents);

            // With a null handler, snapshot and updates are both dropped without error.
            updateHandler?.Invoke(update);
        }

        public IDisposable SubscriptionHandle => subscriptionHandle;
    }
}
