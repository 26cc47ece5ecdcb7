using System;
using System.Diagnostics;
using System.Threading;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.Events;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Utils;
using NLog;

namespace Jalvivex.ClientTerminal.Framework.Linkage.Data
{
    [DebuggerDisplay("Parent {instanceId} : {LinkInfo}")]
    public partial class ParentLinkDataService : IParentLinkDataService
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private static int instanceCounter;
        private readonly int instanceId;

        private readonly IDataService dataService;

        private readonly object linkLock = new object();

        /// <summary>
        /// Suspended when <c>LinkInfo</c> is edit since link request is async. Call of registered handler directly may lead to 'heat reaction'.
        /// </summary>
        private readonly EventSource<MarketPrintEventArgs> marketPrintSource = new EventSource<MarketPrintEventArgs>();

        /// <summary>
        /// Suspended when <c>LinkInfo</c> is edit since link request is async. Call of registered handler directly may lead to 'heat reaction'.
        /// </summary>
        private readonly EventSource<BidAskQuoteEventArgs> bidAskQuoteSource = new EventSource<BidAskQuoteEventArgs>();

        /// <summary>
        /// Suspended when <c>LinkInfo</c> is edit since link request is async. Call of registered handler directly may lead to 'heat reaction'.
        /// </summary>
        private readonly EventSource<Level1QuoteEventArgs> level1QuoteSource = new EventSource<Level1QuoteEventArgs>();

        /// <summary>
        /// Suspended when <c>LinkInfo</c> is edit since link request is async. Call of registered handler directly may lead to 'heat reaction'.
        /// </summary>
        private readonly EventSource<ImbalanceUpdateEventArgs> imbalanceSource = new EventSource<ImbalanceUpdateEventArgs>();

        /// <summary>
        /// Suspended when <c>LinkInfo</c> is edit since link request is async. Call of registered handler directly may lead to 'heat reaction'.
        /// </summary>
        private readonly EventSource<L2QuoteSnapShotEventArgs> l2QuoteSnapShotSource = new EventSource<L2QuoteSnapShotEventArgs>();

        /// <summary>
        /// Suspended when <c>LinkInfo</c> is edit since link request is async. Call of registered handler directly may lead to 'heat reaction'.
        /// </summary>
        private readonly EventSource<L2QuoteUpdateEventArgs> l2QuoteUpdateSource = new EventSource<L2QuoteUpdateEventArgs>();

        /// <summary>
        /// Suspended when <c>LinkInfo</c> is edit since link request is async. Call of registered handler directly may lead to 'heat reaction'.
        /// </summary>
        private readonly EventSource<PrintsHistoryResponseEventArgs> historyResponseSource = new EventSource<PrintsHistoryResponseEventArgs>();

        private LinkInfo linkInfo = LinkInfo.Empty;
        private bool disposed;

        public ParentLinkDataService(IDataService dataService)
        {
            this.instanceId = Interlocked.Increment(ref instanceCounter);
            this.dataService = dataService;
        }

        public LinkInfo LinkInfo
        {
            get { return linkInfo; }
        }

        private bool LinkInfoIsValid
        {
            get { return linkInfo.IsValid(); }
        }

        public event EventHandler<LinkChangedEventArgs> LinkChanged;

        private void RaiseLinkChanged(LinkInfo oldLinkInfo, LinkInfo newLinkInfo)
        {
            logger.Debug("Parent={0} changed from Link={1} to Link={2}.", instanceId, oldLinkInfo, newLinkInfo);
            LinkChanged.Raise(this, new LinkChangedEventArgs(oldLinkInfo, newLinkInfo));
        }

        /// <summary>
        /// Applies a partial link change. Changes that keep the ticker only swap the link and raise
        /// LinkChanged; a ticker change also moves every market-data subscription to the new
        /// ticker.
        /// </summary>
        public void SetLink(PartialLinkInfo changedLinkInfo)
        {
            lock (linkLock)
            {
                // Re-check disposed to exclude usage after disposal
                if (disposed)
                    return;

                // Check that link is actually changes
                if (!linkInfo.HasChanges(changedLinkInfo))
                    return;

                // Is it just a export link to linkman requested 
                var isFastLinkChange = changedLinkInfo.Ticker == null || linkInfo.Ticker == changedLinkInfo.Ticker;

                // Link changes, no need to check comparer validity
                var oldLinkInfo = linkInfo;
                var newLinkInfo = oldLinkInfo.GetMergedInfo(changedLinkInfo);

                // For comparer update reuest in DDE
                if (isFastLinkChange)
                {
                    linkInfo = newLinkInfo;
                    RaiseLinkChanged(oldLinkInfo, linkInfo);
                    return;
                }

                // Force unsubscribe all handlers
                lock (level1QuoteSource)
                lock (bidAskQuoteSource)
                lock (marketPrintSource)
                lock (imbalanceSource)
                lock (l2QuoteSnapShotSource)
                lock (historyResponseSource)
                {
                    // Must run while linkInfo still holds the old ticker, because unsubscribe
                    // calls read the ticker from the field.
                    UnsubscribeTickerIfRequired(); // It is require to use exactly linkInfo

                    // Change link
                    linkInfo = newLinkInfo;

                    // Raised while the sources are locked, so handlers that add or remove
                    // subscriptions on this service from another thread wait until the resubscribe
                    // is done.
                    RaiseLinkChanged(oldLinkInfo, linkInfo);

                    // Resubscribe all handlers
                    SubscribeTickerIfValid(); // It is require to use exactly linkInfo
                }
            }
        }

        /// <summary>
        /// Clears every handler under the same locks as SetLink and sets the disposed flag last, so
        /// later Add and Request calls return early.
        /// </summary>
        public void Dispose()
        {
            lock (linkLock)
            {
                if (disposed)
                    return;

                // Force unsubscribe all handlers
                lock (level1QuoteSource)
                    lock (bidAskQuoteSource)
                        lock (marketPrintSource)
                            lock (imbalanceSource)
                                lock (l2QuoteSnapShotSource)
                                    lock (historyResponseSource)
                                    {
                                        UnsubscribeTickerIfRequired();

                                        level1QuoteSource.RemoveAllHandlers();
                                        bidAskQuoteSource.RemoveAllHandlers();
                                        marketPrintSource.RemoveAllHandlers();
                                        imbalanceSource.RemoveAllHandlers();
                                        l2QuoteSnapShotSource.RemoveAllHandlers();
                                        l2QuoteUpdateSource.RemoveAllHandlers();
                                        historyResponseSource.RemoveAllHandlers();

                                        // Mark as disposed
                                        disposed = true;
                                    }
            }
        }

        #region Subscriptions

        /// <summary>
        /// Used when resubscribing after a link change; it does nothing when the source has no
        /// handlers. Subscription errors are swallowed so one failing feed does not stop the others
        /// from resubscribing.
        /// </summary>
        private void SubscribeEventSource<T>(EventSource<T> source, Action<string, EventHandler<T>> subscribe,
            Action<EventHandler<T>> retrieveFromCache = null)
            where T : EventArgs
        {
            if (!source.HasHandlers)
                return;

            // No need to check comparer validity
            try
            {
                // Every handler is multiplexed through source.RaiseEvent, so the data service sees
                // a single subscriber per source.
                subscribe(linkInfo.Ticker, source.RaiseEvent);
            }
            catch (DataSubscriptionError)
            {
                // Do nothing
            }

            if (retrieveFromCache != null)
            {
                retrieveFromCache(source.RaiseEvent);
            }
        }

        private void SubscribeEventSource<T, T2>(EventSource<T> source, EventSource<T2> source2,
            Action<string, EventHandler<T>, EventHandler<T2>> subscribe,
            Action<EventHandler<T>> retrieveFromCache = null)
            where T : EventArgs
            where T2 : EventArgs
        {
            if (!source.HasHandlers)
                return;

            // No need to check comparer validity
            try
            {
                subscribe(linkInfo.Ticker, source.RaiseEvent, source2.RaiseEvent);
            }
            catch (DataSubscriptionError)
            {
                // Do nothing
            }

            if (retrieveFromCache != null)
            {
                retrieveFromCache(source.RaiseEvent);
            }
        }

        /// <summary>
        /// Counterpart for a link change: unsubscribes the old ticker only when something was
        /// subscribed.
        /// </summary>
        private void UnsubscribeEventSource<T>(EventSource<T> source, Action<string, EventHandler<T>> unsubscribe)
            where T : EventArgs
        {
            if (!source.HasHandlers)
                return;

            //No need to check comparer validity
            unsubscribe(linkInfo.Ticker, source.RaiseEvent);
        }

        private void UnsubscribeEventSource<T, T2>(EventSource<T> source, EventSource<T2> source2,
            Action<string, EventHandler<T>, EventHandler<T2>> unsubscribe)
            where T : EventArgs
            where T2 : EventArgs
        {
            if (!source.HasHandlers)
                return;

            //No need to check comparer validity
            unsubscribe(linkInfo.Ticker, source.RaiseEvent, source2.RaiseEvent);
        }

        /// <summary>
        /// The upstream subscription is made only when the first local handler is added. Later
        /// handlers can get the current value from the cache because the live feed is already
        /// running.
        /// </summary>
        private void AddSubscription<T>(EventSource<T> source, EventHandler<T> handler,
            Action<string, EventHandler<T>> subscribe,
            Action<EventHandler<T>> retrieveFromCache = null)
            where T : EventArgs
        {
            bool isFirstHandler;

            #region Request data

            lock (source)
            {
                if (disposed)
                    return;

                // AddHandler returns true only for the first handler of the source.
                isFirstHandler = source.AddHandler(handler);

                if (isFirstHandler && LinkInfoIsValid)
                {
                    try
                    {
                        subscribe(linkInfo.Ticker, source.RaiseEvent);
                    }
                    catch (DataSubscriptionError)
                    {
                        // Do nothing
                    }
                }
            }

            #endregion

            // Retrieve or wait in cache ?
            if (!isFirstHandler && retrieveFromCache != null)
            {
                retrieveFromCache(handler);
            }
        }

        private void AddSubscription<T, T2>(EventSource<T> source, EventSource<T2> source2,
            EventHandler<T> handler, EventHandler<T2> handler2,
            Action<string, EventHandler<T>, EventHandler<T2>> subscribe,
            Action<EventHandler<T>> retrieveFromCache = null)
            where T : EventArgs
            where T2 : EventArgs
        {
            bool isFirstHandler;

            #region Request data

            lock (source)
            {
                if (disposed)
                    return;

                isFirstHandler = source.AddHandler(handler);
                // The paired source has no state of its own; first-handler detection uses the
                // primary source only.
                source2.AddHandler(handler2);

                if (isFirstHandler && LinkInfoIsValid)
                {
                    try
                    {
                        subscribe(linkInfo.Ticker, source.RaiseEvent, source2.RaiseEvent);
                    }
                    catch (DataSubscriptionError)
                    {
                        // Do nothing
                    }
                }
            }

            #endregion

            // Retrieve or wait in cache ?
            if (!isFirstHandler && retrieveFromCache != null)
            {
                retrieveFromCache(handler);
            }
        }

        /// <summary>
        /// The upstream unsubscribe happens only when RemoveHandler returns true, which is expected
        /// to mean the last handler was removed.
        /// </summary>
        private void RemoveSubscription<T>(EventSource<T> source, EventHandler<T> handler,
            Action<string, EventHandler<T>> unsubscribe)
            where T : EventArgs
        {
            lock (source)
            {
                // Have handlers before and after
                if (source.RemoveHandler(handler) && LinkInfoIsValid)
                {
                    unsubscribe(linkInfo.Ticker, source.RaiseEvent);
                }
            }
        }

        private void RemoveSubscription<T, T2>(EventSource<T> source, EventSource<T2> source2, EventHandler<T> handler,
            EventHandler<T2> handler2,
            Action<string, EventHandler<T>, EventHandler<T2>> unsubscribe)
            where T : EventArgs
            where T2 : EventArgs
        {
            lock (source)
            {
                var hadHandlers = source.RemoveHandler(handler);
                source2.RemoveHandler(handler2);

                // Have handlers before and after
                if (hadHandlers && LinkInfoIsValid)
                {
                    unsubscribe(linkInfo.Ticker, source.RaiseEvent, source2.RaiseEvent);
                }
            }
        }

        #endregion

        #region Market print

        /// <summary>
        /// History is a one-shot request: only the first pending handler sends it, and later
        /// callers wait for the same response.
        /// </summary>
        public void RequestHistory(EventHandler<PrintsHistoryResponseEventArgs> handler)
        {
            lock (historyResponseSource)
            {
                if (disposed)
                    return;

                var isFirstHandler = historyResponseSource.AddHandler(handler);
                if (isFirstHandler && LinkInfoIsValid)
                {
                    // Only the ticker in the link at request time is sent; responses for older
                    // tickers are dropped in OnPrintsHistoryResponse.
                    dataService.RequestHistory(linkInfo.Ticker, OnPrintsHistoryResponse);
                }
            }
        }

        /// <summary>
        /// Detaches the pending handlers and returns them, so each waiting handler is notified once
        /// per response.
        /// </summary>
        private EventSource<PrintsHistoryResponseEventArgs> CancelHistoryRequest()
        {
            lock (historyResponseSource)
            {
                return historyResponseSource.RemoveAllHandlers();
            }
        }

        private void OnPrintsHistoryResponse(object sender, PrintsHistoryResponseEventArgs args)
        {
            // Skip all old responses
            if (args.Response.Symbol != linkInfo.Ticker)
                return;

            CancelHistoryRequest().RaiseEvent(sender, args);
        }

        #endregion

        #region Quotes

        /// <summary>
        /// Cache reads are skipped while the link is invalid, so the handler gets no call at all.
        /// </summary>
        public void GetLevel1QuoteFromCache(EventHandler<Level1QuoteEventArgs> handler)
        {
            if (!LinkInfoIsValid)
                return;

            dataService.GetLevel1QuoteFromCache(linkInfo.Ticker, handler);
        }

        public void GetLevel2QuotesFromCache(EventHandler<L2QuoteSnapShotEventArgs> snapshotHandler)
        {
            if (!LinkInfoIsValid)
                return;

            dataService.GetLevel2QuotesFromCache(linkInfo.Ticker, snapshotHandler);
        }

        #endregion

        public override string ToString()
        {
            return string.Format("{0} {1} : {2}", GetType().Name, instanceId, linkInfo);
        }
    }
}
