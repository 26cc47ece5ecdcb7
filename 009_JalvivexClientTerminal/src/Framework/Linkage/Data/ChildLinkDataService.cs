/*
 * Sits between consumers and a parent data service and relays market-data streams and history
 * requests from the parent to local handlers. Each stream keeps its own EventSource, and only that
 * source's RaiseEvent is subscribed to the parent, so the parent sees one handler per stream
 * however many local handlers exist. The parent is subscribed when a stream gains its first
 * handler and unsubscribed when it loses its last. SetParent and Dispose take linkLock and then
 * the stream locks in a fixed order, swapping or dropping the parent under those locks. History
 * requests are one-shot: pending handlers are cleared when a response arrives or the ticker
 * changes.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.Events;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Utils;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Framework.Linkage.Data
{
    /// <summary>
    ///   <para>
    ///     ChildLinkDataService is a <see cref="ILinkDataService" /> and takes care of all the linkage logic
    ///     and ticker assignment, from one side, and a data-service, from the other side.
    ///   </para>
    /// 
    ///   <para>
    ///     ChildLinkDataService itself is also used for accepting data itself into 
    ///     application.
    ///     
    ///     In order to support all this,
    ///     <list type="">
    ///       <item>
    ///       <description>
    ///       The service bidirectionally binds with its parent.
    ///       </description>
    ///       </item>
    ///     </list>
    ///   </para>
    /// </summary>
    [DebuggerDisplay("Child {instanceId} : {LinkInfo}")]
    public class ChildLinkDataService : IChildLinkDataService
    {
        #region Private Members

        /// <summary>
        /// Shared by all instances and bumped atomically in the constructor, so each instance gets
        /// a distinct id for logs, DebuggerDisplay and ToString.
        /// </summary>
        private static int instanceCounter;
        private readonly int instanceId;
        private bool disposed;
        /// <summary>
        /// Taken before any stream lock, so a parent swap and disposal never run at the same time.
        /// </summary>
        private readonly object linkLock = new object(); // Used for Dispose and Change Link
        private readonly EventSource<MarketPrintEventArgs> marketPrintSource = new EventSource<MarketPrintEventArgs>();
        /// <summary>
        /// Null until SetParent supplies a parent; every forwarding method checks it and does
        /// nothing toward the parent while it is null.
        /// </summary>
        private IParentLinkDataService parentLinkDataService;

        private readonly EventSource<BidAskQuoteEventArgs> bidAskQuoteSource = new EventSource<BidAskQuoteEventArgs>();
        private readonly EventSource<Level1QuoteEventArgs> level1QuoteSource = new EventSource<Level1QuoteEventArgs>();
        private readonly EventSource<ImbalanceUpdateEventArgs> imbalanceSource = new EventSource<ImbalanceUpdateEventArgs>();
        private readonly EventSource<L2QuoteSnapShotEventArgs> l2QuoteSnapShotSource = new EventSource<L2QuoteSnapShotEventArgs>();
        private readonly EventSource<L2QuoteUpdateEventArgs> l2QuoteUpdateSource = new EventSource<L2QuoteUpdateEventArgs>();
        /// <summary>
        /// Holds handlers waiting for one history response; it is emptied on response, on a ticker
        /// change and on disposal.
        /// </summary>
        private readonly EventSource<PrintsHistoryResponseEventArgs> historyResponseSource = new EventSource<PrintsHistoryResponseEventArgs>();

        #endregion

        public ChildLinkDataService()
        {
            instanceId = Interlocked.Increment(ref instanceCounter);
        }

        #region ILinkDataService Members

        /// <summary>
        ///   Returns the Ticker and period. If there is no parent returns <see cref="Jalvivex.ClientTerminal.Framework.Linkage.Data.LinkInfo.Empty" />.
        /// </summary>
        public LinkInfo LinkInfo
        {
            // Reads the parent field without taking linkLock, so during a concurrent SetParent it
            // may report either the old or the new parent's link.
            get
            {
                if (parentLinkDataService != null)
                {
                    return parentLinkDataService.LinkInfo;
                }
                else
                {
                    return LinkInfo.Empty;
                }
            }
        }

        /// <summary>
        ///   Fires when ticker or period changes (or <see cref="SetParent" /> called).
        /// </summary>
        public event EventHandler<LinkChangedEventArgs> LinkChanged;

        private void RaiseLinkChanged(LinkChangedEventArgs args)
        {
            // The message logs the instance id with both links, so changes can be traced per
            // child.
            logger.Debug("Child={0} changed from Link={1} to Link={2}.", instanceId, args.OldLinkInfo, args.NewLinkInfo);
            this.LinkChanged.Raise(this, args);
        }

        #endregion

        #region IChildLinkDataService Members

        /// <summary>
        ///   <para>
        ///     Sets the parent data service. <paramref name="newParentLinkDataService" /> can be <c>null</c>. In
        ///     this case a <see cref="LinkChanged" /> event is fired and <see cref="LinkInfo" /> returns
        ///     <see cref="Jalvivex.ClientTerminal.Framework.Linkage.Data.LinkInfo.Empty" />.
        ///   </para>
        ///   <para>
        ///     It <b>is</b> thread-safe.
        ///   </para>
        ///   <para>
        ///     It subscribes to all the requests that were subscribed before parent was set.
        ///     
        ///     Unsubscribes from any previous data service first.
        ///   </para>
        /// </summary>
        /// <param name="newParentLinkDataService"></param>
        public void SetParent(IParentLinkDataService newParentLinkDataService)
        {
            // Dispose uses the same lock and sets disposed under it, so once Dispose returns this
            // method is a no-op.
            lock (linkLock)
            {
                if (disposed) return;

                if (newParentLinkDataService == parentLinkDataService) return;

                // These are the same locks, in the same order, that Dispose takes.
                // AddSubscription, RemoveSubscription and RequestHistory lock their own source, so
                // none of them can work against a half-swapped parent.
                lock (level1QuoteSource)
                lock (bidAskQuoteSource)
                lock (marketPrintSource)
                lock (imbalanceSource)
                lock (l2QuoteSnapShotSource)
                lock (historyResponseSource)
                {
                    LinkInfo oldLinkInfo = parentLinkDataService == null ? LinkInfo.Empty : parentLinkDataService.LinkInfo;
                    LinkInfo newLinkInfo = newParentLinkDataService == null ? LinkInfo.Empty : newParentLinkDataService.LinkInfo;

                    // Only a ticker difference cancels pending history. If both parents have the
                    // same Ticker but different LinkInfo, the history handlers survive and
                    // SubscribeParent sends the request again to the new parent.
                    var tickerChanged = oldLinkInfo.Ticker != newLinkInfo.Ticker;

                    // Must run before the field is replaced, because UnsubscribeParent detaches
                    // handlers from whatever parentLinkDataService currently holds.
                    UnsubscribeParent(tickerChanged);

                    parentLinkDataService = newParentLinkDataService;

                    // Fires only when the two LinkInfo values differ. Clearing a parent whose
                    // LinkInfo already equals LinkInfo.Empty therefore raises nothing.
                    if (newLinkInfo != oldLinkInfo) RaiseLinkChanged(new LinkChangedEventArgs(oldLinkInfo, newLinkInfo));
                    
                    // Runs after the swap, so every stream that still has local handlers is
                    // re-subscribed on the new parent and the child keeps receiving data.
                    SubscribeParent();
                }
            }
        }

        /// <summary>
        ///   Releases the services, if any. Child will not be able to subscribe after this.
        /// </summary>
        public void Dispose()
        {
            lock (linkLock)
            {
                if (disposed) return;

                lock (level1QuoteSource)
                lock (bidAskQuoteSource)
                lock (marketPrintSource)
                lock (imbalanceSource)
                lock (l2QuoteSnapShotSource)
                lock (historyResponseSource)
                {
                    // Passing true drops any pending history handlers, so they get no response
                    // after disposal.
                    UnsubscribeParent(true);

                    // Set while the stream locks are still held, so AddSubscription and
                    // RequestHistory see it before they add anything. Dispose does not clear the
                    // parent reference.
                    disposed = true;
                }
            }
        }

        private void OnParentLinkDataServiceLinkChanged(object sender, LinkChangedEventArgs args)
        {
            // A ticker change on the same parent drops waiting history handlers, so a response
            // they were waiting for never reaches them. Stream subscriptions are left alone
            // because the parent is unchanged.
            if (args.TickerChanged) CancelHistoryRequest();

            RaiseLinkChanged(args);
        }

        private void DoSourceHandlerAction<T>(EventSource<T> source, Action<EventHandler<T>> action) 
            where T : EventArgs
        {
            // Forwards the source's single RaiseEvent to the parent only when local handlers
            // exist. This keeps subscribe and unsubscribe calls on the parent paired with the
            // child's actual demand.
            if (source.HasHandlers) action(source.RaiseEvent);
        }

        private void DoSourceHandlerAction<T, T2>(EventSource<T> source, EventSource<T2> source2, Action<EventHandler<T>, EventHandler<T2>> action)
            where T : EventArgs
            where T2 : EventArgs
        {
            // Only the first source's handlers are checked. The second source is assumed to follow
            // it, because the paired AddSubscription and RemoveSubscription change both together.
            if (source.HasHandlers) action(source.RaiseEvent, source2.RaiseEvent);
        }

        private void SubscribeParent()
        {
            if (parentLinkDataService == null) return;

            logger.Debug("SubscribeParent Child={0} to [{1}].", instanceId, parentLinkDataService);

            // The child tracks the parent's link changes only while it is attached;
            // UnsubscribeParent removes this handler.
            parentLinkDataService.LinkChanged += OnParentLinkDataServiceLinkChanged;

            // Any history request still pending from before the swap, or from before a parent
            // existed, is sent here through the child's own response handler.
            if (historyResponseSource.HasHandlers) parentLinkDataService.RequestHistory(OnDataServicePrintsHistoryResponse);

            DoSourceHandlerAction(imbalanceSource,        parentLinkDataService.SubscribeImbalances);
            DoSourceHandlerAction(marketPrintSource,      parentLinkDataService.SubscribeMarketPrint);
            DoSourceHandlerAction(bidAskQuoteSource,      parentLinkDataService.SubscribeBidAskQuote);
            DoSourceHandlerAction(level1QuoteSource,      parentLinkDataService.SubscribeLevel1Quote);
            // Level 2 snapshots and updates are subscribed as a pair, gated by the snapshot source
            // alone.
            DoSourceHandlerAction(l2QuoteSnapShotSource,  l2QuoteUpdateSource, parentLinkDataService.SubscribeLevel2Quotes);
        }

        private void UnsubscribeParent(bool cancelHistoryRequest)
        {
            if (parentLinkDataService == null) return;

            logger.Debug("UnsubscribeParent Child={0} from [{1}].", instanceId, parentLinkDataService);
            parentLinkDataService.LinkChanged -= OnParentLinkDataServiceLinkChanged;

            // The LinkChanged handler is detached before history is cancelled, so no ticker change
            // from the old parent can arrive in between.
            if (cancelHistoryRequest) CancelHistoryRequest();

            DoSourceHandlerAction(imbalanceSource,        parentLinkDataService.UnsubscribeImbalances);
            DoSourceHandlerAction(marketPrintSource,      parentLinkDataService.UnsubscribeMarketPrint);
            DoSourceHandlerAction(bidAskQuoteSource,      parentLinkDataService.UnsubscribeBidAskQuote);
            DoSourceHandlerAction(level1QuoteSource,      parentLinkDataService.UnsubscribeLevel1Quote);
            DoSourceHandlerAction(l2QuoteSnapShotSource,  l2QuoteUpdateSource, parentLinkDataService.UnsubscribeLevel2Quotes);
        }

        private void AddSubscription<T>(EventSource<T> source, EventHandler<T> handler,
                                               Func<ILinkDataService, Action<EventHandler<T>>> subscribe,
                                               Action<EventHandler<T>> retrieveFromCache = null)
            where T : EventArgs
        {
            bool isFirst;

            lock (source)
            {
                if (disposed) return;

                // The return value of AddHandler is treated as "this was the first handler", and
                // only then is the parent subscribed. For example, a second SubscribeLevel1Quote
                // adds a local handler without calling the parent again.
                isFirst = source.AddHandler(handler);

                if (isFirst && parentLinkDataService != null)
                {
                    // The parent sees only source.RaiseEvent, which then fans each event out to
                    // every local handler.
                    subscribe(parentLinkDataService)(source.RaiseEvent);
                }
            }

            // Runs outside the lock. A later subscriber would otherwise wait for the next live
            // event, so it is asked to fetch the last value from the parent's cache. The first
            // subscriber is expected to get data through its fresh subscription instead.
            if (!isFirst && retrieveFromCache != null)
            {
                retrieveFromCache(handler);
            }
        }

        private void AddSubscription<T, T2>(EventSource<T> source, EventSource<T2> source2, EventHandler<T> handler, EventHandler<T2> handler2,
                                               Func<ILinkDataService, Action<EventHandler<T>, EventHandler<T2>>> subscribe,
                                               Action<EventHandler<T>> retrieveFromCache = null)
            where T : EventArgs
            where T2 : EventArgs
        {
            bool isFirst;

            lock (source)
            {
                if (disposed) return;

                isFirst = source.AddHandler(handler);
                // The second handler is added unconditionally, but only the first source's result
                // decides whether the parent is subscribed.
                source2.AddHandler(handler2);

                if (isFirst && parentLinkDataService != null)
                {
                    subscribe(parentLinkDataService)(source.RaiseEvent, source2.RaiseEvent);
                }
            }

            if (!isFirst && retrieveFromCache != null)
            {
                retrieveFromCache(handler);
            }
        }

        private void RemoveSubscription<T>(EventSource<T> source, EventHandler<T> handler, Func<ILinkDataService, Action<EventHandler<T>>> unsubscribe)
            where T : EventArgs
        {
            lock (source)
            {
                // The parent is unsubscribed only when RemoveHandler reports that the last local
                // handler is gone. There is no disposed check here, so removal still reaches a
                // parent that is left attached after Dispose.
                if (source.RemoveHandler(handler) && parentLinkDataService != null)
                {
                    unsubscribe(parentLinkDataService)(source.RaiseEvent);
                }
            }
        }

        private void RemoveSubscription<T, T2>(EventSource<T> source, EventSource<T2> source2, EventHandler<T> handler, EventHandler<T2> handler2, Func<ILinkDataService, Action<EventHandler<T>, EventHandler<T2>>> unsubscribe)
            where T : EventArgs
            where T2 : EventArgs
        {
            lock (source)
            {
                // As in AddSubscription, only the snapshot source decides whether the parent is
                // unsubscribed; the update handler is removed alongside it.
                var isLast = source.RemoveHandler(handler);
                source2.RemoveHandler(handler2);

                if (isLast && parentLinkDataService != null)
                {
                    unsubscribe(parentLinkDataService)(source.RaiseEvent, source2.RaiseEvent);
                }
            }
        }

        public void RequestHistory(EventHandler<PrintsHistoryResponseEventArgs> handler)
        {
            lock (historyResponseSource)
            {
                if (disposed) return;

                // Handlers added while a request is already pending just join it. Only the first
                // one sends a request to the parent, so one response serves them all.
                var isFirst = historyResponseSource.AddHandler(handler);
                logger.Debug("Child={0}: HistoryRequest handler for Ticker={1} added.", instanceId, LinkInfo.Ticker);
                
                // With no parent yet, the handler waits; SubscribeParent sends the request once a
                // parent is set.
                if (isFirst && parentLinkDataService != null)
                {
                    logger.Debug("Child={0}: HistoryRequest for Ticker={1} sent to parent", instanceId, LinkInfo.Ticker);
                    parentLinkDataService.RequestHistory(OnDataServicePrintsHistoryResponse);
                }
            }
        }
        /// <summary>
        /// Returns the result of RemoveAllHandlers so that the response handler can raise the reply
        /// through it.
        /// </summary>
        private EventSource<PrintsHistoryResponseEventArgs> CancelHistoryRequest()
        {
            lock (historyResponseSource)
            {
                logger.Debug("Child={1}: HistoryRequest handlers cleared. Ticker={0}.", LinkInfo.Ticker, instanceId);
                // Locking historyResponseSource again is allowed even when SetParent or Dispose
                // already holds it, since .NET monitors are re-entrant.
                return historyResponseSource.RemoveAllHandlers();
            }
        }

        private void OnDataServicePrintsHistoryResponse(object sender, PrintsHistoryResponseEventArgs args)
        {
            logger.Debug("Child={1}: HistoryResponse for Ticker={0} received.", args.Response.Symbol, instanceId);
            // Pending handlers are cleared and the response is raised through the EventSource
            // returned by the clear. Each request therefore gets exactly one answer, and a later
            // RequestHistory sends a new request to the parent.
            CancelHistoryRequest().RaiseEvent(sender, args);
        }

        public void SubscribeMarketPrint(EventHandler<MarketPrintEventArgs> handler)
        {
            AddSubscription(marketPrintSource, handler, ds => ds.SubscribeMarketPrint);
        }

        public void UnsubscribeMarketPrint(EventHandler<MarketPrintEventArgs> handler)
        {
            RemoveSubscription(marketPrintSource, handler, ds => ds.UnsubscribeMarketPrint);
        }

        public void SubscribeBidAskQuote(EventHandler<BidAskQuoteEventArgs> handler)
        {
            AddSubscription(bidAskQuoteSource, handler, ds => ds.SubscribeBidAskQuote);
        }

        public void UnsubscribeBidAskQuote(EventHandler<BidAskQuoteEventArgs> handler)
        {
            RemoveSubscription(bidAskQuoteSource, handler, ds => ds.UnsubscribeBidAskQuote);
        }

        public void SubscribeLevel1Quote(EventHandler<Level1QuoteEventArgs> handler)
        {
            // Level 1 is the only single-source stream that passes a cache fetch, so late
            // subscribers get the parent's last cached quote right away.
            AddSubscription(level1QuoteSource, handler, ds => ds.SubscribeLevel1Quote, GetLevel1QuoteFromCache);
        }

        private void GetLevel1QuoteFromCache(EventHandler<Level1QuoteEventArgs> handler)
        {
            // Called outside the source lock, so it uses whichever parent is current at that
            // moment. It does nothing if there is no parent.
            if (parentLinkDataService != null) parentLinkDataService.GetLevel1QuoteFromCache(handler);
        }

        public void UnsubscribeLevel1Quote(EventHandler<Level1QuoteEventArgs> handler)
        {
            RemoveSubscription(level1QuoteSource, handler, ds => ds.UnsubscribeLevel1Quote);
        }

        /// <summary>
        /// Subscribes to the imbalances.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void SubscribeImbalances(EventHandler<ImbalanceUpdateEventArgs> handler)
        {
            AddSubscription(imbalanceSource, handler, ds => ds.SubscribeImbalances);
        }

        public void UnsubscribeImbalances(EventHandler<ImbalanceUpdateEventArgs> handler)
        {
            RemoveSubscription(imbalanceSource, handler, ds => ds.UnsubscribeImbalances);
        }

        public void SubscribeLevel2Quotes(EventHandler<L2QuoteSnapShotEventArgs> snapshotHandler, EventHandler<L2QuoteUpdateEventArgs> updateHandler)
        {
            // Late subscribers get only a cached snapshot through the snapshot handler; updates
            // arrive through the shared live subscription.
            AddSubscription(l2QuoteSnapShotSource, l2QuoteUpdateSource, snapshotHandler, updateHandler, ds => ds.SubscribeLevel2Quotes, GetLevel2QuotesFromCache);
        }

        public void GetLevel2QuotesFromCache(EventHandler<L2QuoteSnapShotEventArgs> snapshotHandler)
        {
            if (parentLinkDataService != null) parentLinkDataService.GetLevel2QuotesFromCache(snapshotHandler);
        }

        public void UnsubscribeLevel2Quotes(EventHandler<L2QuoteSnapShotEventArgs> snapshotHandler, EventHandler<L2QuoteUpdateEventArgs> updateHandler)
        {
            RemoveSubscription(l2QuoteSnapShotSource, l2QuoteUpdateSource, snapshotHandler, updateHandler, ds => ds.UnsubscribeLevel2Quotes);
        }
        #endregion

        public override string ToString()
        {
            // Reports "<no parent>" instead of LinkInfo.Empty when unattached, so logs show
            // whether a parent is set.
            return $"{GetType().Name} {instanceId} : {(parentLinkDataService == null ? "<no parent>" : parentLinkDataService.LinkInfo.ToString())}";
        }

        /// <summary>
        /// Used by all the Debug messages above, which log the instance id.
        /// </summary>
        private static readonly global::NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
