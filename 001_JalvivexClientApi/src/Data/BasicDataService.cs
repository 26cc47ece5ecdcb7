using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data.Events;
using Jalvivex.ClientApi.Users;
using Jalvivex.Common.Service;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Utils;
using JetBrains.Annotations;
using NotNull = JetBrains.Annotations.NotNullAttribute;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace Jalvivex.ClientApi.Data
{
    /// <summary>
    /// Listens for server logins through its base class and handles seven bus message types; each
    /// handler updates a cache first and then notifies that ticker's subscribers, so a handler
    /// reading the cache from inside an event sees the new value.
    /// </summary>
    public class BasicDataService : ServerLoggedInListener, IMessageHandler<MarketPrint>,
        IMessageHandler<Level1Quote>, IMessageHandler<BidAskQuote>, IMessageHandler<NYSEImbalanceUpdate>, IMessageHandler<ImbalanceSnapShot>, IMessageHandler<L2QuoteSnapShot>, IMessageHandler<L2QuoteUpdateCache>, IDataService
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 20000 ms, so a request with no reply is treated as timed out after 20 seconds.
        /// </summary>
        private const int ResponseTimeoutMilliseconds = 20000;

        private readonly IBus bus;
        private readonly ICurrentUserService currentUserService;
        private readonly BasicLevel1Cache level1Cache;
        private readonly Level2Cache level2Cache;
        private readonly IParametersProvider<ImmutableDataParameters> dataParametersProvider;
        private readonly ITradingModeIdentity tradingModeIdentity;
        private readonly IResponseService responseService;

        /// <summary>
        /// One dictionary of event sources per message kind, keyed by ticker; a source is created
        /// on first use and its handler count decides when server requests are sent.
        /// </summary>
        private readonly ConcurrentDictionary<string, EventSource<MarketPrintEventArgs>> tickerToMarketPrintSource = new ConcurrentDictionary<string, EventSource<MarketPrintEventArgs>>();
        private readonly ConcurrentDictionary<string, EventSource<BidAskQuoteEventArgs>> tickerToBidAskQuoteSource = new ConcurrentDictionary<string, EventSource<BidAskQuoteEventArgs>>();
        private readonly ConcurrentDictionary<string, EventSource<Level1QuoteEventArgs>> tickerToLevel1QuoteSource = new ConcurrentDictionary<string, EventSource<Level1QuoteEventArgs>>();
        private readonly ConcurrentDictionary<string, EventSource<ImbalanceUpdateEventArgs>> tickerToImbalanceSource = new ConcurrentDictionary<string, EventSource<ImbalanceUpdateEventArgs>>();
        private readonly ConcurrentDictionary<string, EventSource<L2QuoteSnapShotEventArgs>> tickerToL2QuoteSnapShotSource = new ConcurrentDictionary<string, EventSource<L2QuoteSnapShotEventArgs>>();
        private readonly ConcurrentDictionary<string, EventSource<L2QuoteUpdateEventArgs>> tickerToL2QuoteUpdateSource = new ConcurrentDictionary<string, EventSource<L2QuoteUpdateEventArgs>>();
        /// <summary>
        /// Holds pending history requests only; entries are removed when the reply is raised or the
        /// wait times out, unlike the subscription dictionaries above.
        /// </summary>
        private readonly ConcurrentDictionary<string, EventSource<PrintsHistoryResponseEventArgs>> tickerToHistoryResponseSource = new ConcurrentDictionary<string, EventSource<PrintsHistoryResponseEventArgs>>();

        /// <summary>
        /// Tickers the data server has been asked to stream; plain sets, so every read or write
        /// locks on the set itself.
        /// </summary>
        private readonly ISet<string> subscribedLevel1Tickers = new HashSet<string>();
        private readonly ISet<string> subscribedLevel2Tickers = new HashSet<string>();
        /// <summary>
        /// Last bid/ask quote seen per ticker, kept only to work out the direction of the next one.
        /// </summary>
        private readonly ConcurrentDictionary<string, BidAskQuote> bidAskCache = new ConcurrentDictionary<string, BidAskQuote>();

        public BasicDataService([NotNull] IBus bus,
            IServersMultiplexor serversMultiplexor,
            ICurrentUserService currentUserService,
            BasicLevel1Cache level1Cache,
            Level2Cache level2Cache,
            IParametersProvider<ImmutableDataParameters> dataParametersProvider,
            ITradingModeIdentity tradingModeIdentity,
            IResponseService responseService)
            : base(serversMultiplexor, new[] { ChannelNames.DataServerChannel, "ExecutionServer" })
        {
            this.bus = bus;
            this.currentUserService = currentUserService;
            this.level1Cache = level1Cache;
            this.level2Cache = level2Cache;
            this.dataParametersProvider = dataParametersProvider;
            this.tradingModeIdentity = tradingModeIdentity;
            this.responseService = responseService;

            // Each subscription passes ChannelNames.IsFromDataServer, so these handlers receive
            // only messages that filter accepts.
            bus.Subscribe<MarketPrint>(this, ChannelNames.IsFromDataServer);
            bus.Subscribe<Level1Quote>(this, ChannelNames.IsFromDataServer);
            bus.Subscribe<BidAskQuote>(this, ChannelNames.IsFromDataServer);
            bus.Subscribe<L2QuoteSnapShot>(this, ChannelNames.IsFromDataServer);
            bus.Subscribe<L2QuoteUpdateCache>(this, ChannelNames.IsFromDataServer);
            bus.Subscribe<NYSEImbalanceUpdate>(this, ChannelNames.IsFromDataServer);
            bus.Subscribe<ImbalanceSnapShot>(this, ChannelNames.IsFromDataServer);

            // When the level-1 cache asks for a quote it lacks, a fresh snapshot is requested from
            // the data server.
            level1Cache.Level1QuoteRequested += OnLevel1CacheQuoteRequested;
        }

        /// <summary>
        /// Removes the same seven bus subscriptions the constructor added before base disposal
        /// runs.
        /// </summary>
        public override void Dispose()
        {
            bus.Unsubscribe<NYSEImbalanceUpdate>(this, ChannelNames.IsFromDataServer);
            bus.Unsubscribe<MarketPrint>(this, ChannelNames.IsFromDataServer);
            bus.Unsubscribe<Level1Quote>(this, ChannelNames.IsFromDataServer);
            bus.Unsubscribe<BidAskQuote>(this, ChannelNames.IsFromDataServer);
            bus.Unsubscribe<L2QuoteSnapShot>(this, ChannelNames.IsFromDataServer);
            bus.Unsubscribe<L2QuoteUpdateCache>(this, ChannelNames.IsFromDataServer);
            bus.Unsubscribe<ImbalanceSnapShot>(this, ChannelNames.IsFromDataServer);

            base.Dispose();
        }

        private void OnLevel1CacheQuoteRequested(object sender, Level1QuoteRequestedEventArgs e)
        {
            ForceUpdateLevel1Quote(e.Ticker);
        }

        /// <summary>
        /// Logins on the execution server channel are ignored; only a data server login replays the
        /// level-1 and level-2 subscriptions, because that server must be told again which tickers
        /// to stream.
        /// </summary>
        protected override void HandleServerLoggedIn(string serverChannelName, IList<string> capabilities)
        {
            if (ChannelNames.GeneralChannelName(serverChannelName) == ChannelNames.DataServerChannel)
            {
                ResubscribeLevel1(ChannelNames.DataServerChannel);
                ResubscribeLevel2();
            }
        }

        /// <summary>
        /// Copies the set under its lock and sends outside it, so bus I/O never runs while
        /// subscribe or unsubscribe calls are blocked on the set.
        /// </summary>
        private void ResubscribeLevel1([NotNull]string channel)
        {
            List<string> copy;
            lock (subscribedLevel1Tickers)
            {
                copy = new List<string>(subscribedLevel1Tickers);
            }
            // An empty set sends nothing rather than an empty batch.
            if (!copy.Any())
                return;

            SendResubscribeRequests(channel, DataType.Level1, copy);
        }

        private void ResubscribeLevel2()
        {
            List<string> copy;
            lock (subscribedLevel2Tickers)
            {
                copy = new List<string>(subscribedLevel2Tickers);
            }
            if (!copy.Any())
                return;

            SendResubscribeRequests(ChannelNames.DataServerChannel, DataType.Level2, copy);
        }

        /// <summary>
        /// Groups tickers by the market that GetMarket returns and sends one batch request per
        /// market; for example three tickers where two share a market give two requests, one with
        /// two symbols and one with one.
        /// </summary>
        private void SendResubscribeRequests(string channel, DataType dataType, List<string> list)
        {
            var groups = list.Select(s => new { Market = s.GetMarket(), Symbol = s, }).GroupBy(s => s.Market);
            foreach (var group in groups)
            {
                var market = group.Key;
                var symbols = group.Select(g => g.Symbol).ToList();
                var request = new BatchOneMarketDataSubscriptionRequest(market, dataType, symbols);
                bus.SendTo(request, channel);
                logger.Debug("BatchOneMarketDataSubscriptionRequest sent to {0} ({1})", channel, request);
            }
        }

        [NotNull]
        private static EventSource<T> EventSourceFactory<T>([SuppressMessage("ReSharper", "UnusedParameter.Local")] string keyUnused) where T: EventArgs
        {
            return new EventSource<T>();
        }

        /// <summary>
        /// Used for one-shot replies: the source is taken out of the dictionary before it is
        /// raised, so its handlers fire once and the next request for the ticker builds a new
        /// source and sends a new request.
        /// </summary>
        private static void InvokeEventHandlersAndRemove<TValue,TArgs>([NotNull]ConcurrentDictionary<string, EventSource<TArgs>> sourceDict, [NotNull]string sourceKey, TValue argsValue, Func<TValue, TArgs> argsFactory) 
            where TArgs : EventArgs
        {
            EventSource<TArgs> source;
            if (sourceDict.TryRemove(sourceKey, out source))
            {
                source.RaiseEvent(argsFactory(argsValue));
            }
        }

        /// <summary>
        /// Raises only if someone has subscribed to this ticker; with no source the message still
        /// reached the cache and is otherwise dropped.
        /// </summary>
        private static void InvokeEventHandlers<TValue, TArgs>([NotNull]ConcurrentDictionary<string, EventSource<TArgs>> sourceDict, [NotNull]string sourceKey, TValue argsValue, Func<TValue, TArgs> argsFactory)
            where TArgs : EventArgs
        {
            EventSource<TArgs> source;
            if (sourceDict.TryGetValue(sourceKey, out source))
            {
                source.RaiseEvent(argsFactory(argsValue));
            }
        }

        /// <summary>
        /// Two-value form for events whose arguments need a second computed value, such as the
        /// bid/ask direction.
        /// </summary>
        private static void InvokeEventHandlers<TValue1, TValue2, TArgs>([NotNull]ConcurrentDictionary<string, EventSource<TArgs>> sourceDict, [NotNull]string sourceKey, TValue1 argsValue1, TValue2 argsValue2, Func<TValue1, TValue2, TArgs> argsFactory)
            where TArgs : EventArgs
        {
            EventSource<TArgs> source;
            if (sourceDict.TryGetValue(sourceKey, out source))
            {
                source.RaiseEvent(argsFactory(argsValue1, argsValue2));
            }
        }

        public void Handle(MarketPrint message, IDictionary<string, string[]> headers)
        {
            level1Cache.HandleMarketPrint(message);
            InvokeEventHandlers(tickerToMarketPrintSource, message.Symbol, message, m => new MarketPrintEventArgs(m));
        }

        public void Handle(Level1Quote message, IDictionary<string, string[]> headers)
        {
            level1Cache.HandleLevel1Quote(message);
            InvokeEventHandlers(tickerToLevel1QuoteSource, message.Symbol, message, m => new Level1QuoteEventArgs(m));
        }

        public void Handle(BidAskQuote message, IDictionary<string, string[]> headers)
        {
            // The direction must be computed before the cache and subscribers see the quote,
            // because GetDirectionFromCache also stores this quote as the new previous one.
            var direction = GetDirectionFromCache(message);

            level1Cache.HandleBidAskQuote(message, direction);
            InvokeEventHandlers(tickerToBidAskQuoteSource, message.Symbol, message, direction, (m, d) => new BidAskQuoteEventArgs(m, d));
        }

        /// <summary>
        /// Compares this quote with the last one stored for the ticker and then stores this one.
        /// With no previous quote the result is FlatBidAsk. The ask comparison runs second, so when
        /// both sides move the ask direction is returned. For example, prev bid 10.0 ask 10.5 and
        /// new bid 10.1 ask 10.5 gives IncreasingBid, while new bid 10.1 ask 10.6 gives
        /// IncreasingAsk.
        /// </summary>
        private BidAskDirection GetDirectionFromCache(BidAskQuote message)
        {
            var ticker = message.Symbol;

            var result = BidAskDirection.FlatBidAsk;

            BidAskQuote prevMessage;
            if (bidAskCache.TryGetValue(ticker, out prevMessage))
            {
                if (prevMessage != null)
                {
                    // A previous price of 0 counts as no earlier price for the increasing checks,
                    // so the first real bid after a zero bid stays flat rather than increasing.
                    if (prevMessage.Bid.Price > 0 && prevMessage.Bid.Price < message.Bid.Price)
                        result = BidAskDirection.IncreasingBid;
                    else if (prevMessage.Bid.Price > message.Bid.Price)
                        result = BidAskDirection.DecreasingBid;

                    if (prevMessage.Ask.Price > 0 && prevMessage.Ask.Price < message.Ask.Price)
                        result = BidAskDirection.IncreasingAsk;
                    else if (prevMessage.Ask.Price > 0 && prevMessage.Ask.Price > message.Ask.Price)
                        result = BidAskDirection.DecreasingAsk;
                }
            }

            // Always replaces the stored quote, so each comparison is against the immediately
            // preceding message for the ticker.
            bidAskCache.AddOrUpdate(ticker, message, (keyUnused, oldValueUnused) => message);
            return result;
        }

        public void Handle(NYSEImbalanceUpdate message, IDictionary<string, string[]> headers)
        {
            level1Cache.HandleImbalanceUpdate(message);
            InvokeEventHandlers(tickerToImbalanceSource, message.Symbol, message, m => new ImbalanceUpdateEventArgs(m));
        }

        /// <summary>
        /// A snapshot is replayed as individual updates through the NYSEImbalanceUpdate handler,
        /// with null headers, so the cache and imbalance subscribers treat it exactly like live
        /// updates; a null set is ignored.
        /// </summary>
        public void Handle(ImbalanceSnapShot message, IDictionary<string, string[]> headers)
        {
            if (message.ImbSet != null)
            {
                message.ImbSet.ForEach(update => this.Handle(update, null));
            }
        }

        public void HandlePrintsHistoryResponse(PrintsHistoryResponse message)
        {
            // A null message is ignored; a timed-out request is handled by its continuation instead.
            if (message == null)
                return;

            // Reached from the history wait's continuation. The reply carries the symbol once, so
            // it is copied onto each print before the prints are handed to subscribers.
            var ticker = message.Symbol;
            if (message.Prints != null)
            {
                foreach (var marketPrint in message.Prints)
                {
                    marketPrint.Symbol = ticker;
                }
            }

            // Removes the pending source while raising it, which lets the next RequestHistory for
            // this ticker send a new request.
            InvokeEventHandlersAndRemove(tickerToHistoryResponseSource, ticker, message, m => new PrintsHistoryResponseEventArgs(message));
        }

        /// <summary>
        /// Fire-and-forget: no response wait is prepared, and the snapshot arrives later as an
        /// ordinary Level1Quote through the bus handler.
        /// </summary>
        public void ForceUpdateLevel1Quote([NotNull]string ticker)
        {
            bus.SendTo(new ForceUpdateQuoteSnapShot
            {
                Symbol = ticker,
                DataType = DataTypes.L1,
            }, ChannelNames.DataServerChannel);
            logger.Debug("Level 1 snapshot of {0} has been requested from DataServer", ticker);
        }

        public void Handle(L2QuoteSnapShot message, IDictionary<string, string[]> headers)
        {
            level2Cache.HandleL2QuoteSnapShot(message);
            InvokeEventHandlers(tickerToL2QuoteSnapShotSource, message.Symbol, message, m => new L2QuoteSnapShotEventArgs(m));
        }

        /// <summary>
        /// Null or empty update lists are dropped without touching the cache or subscribers.
        /// </summary>
        public void Handle(L2QuoteUpdateCache message, IDictionary<string, string[]> headers)
        {
            if ((message.Updates == null) || (message.Updates.Count == 0))
            {
                return;
            }
            else
            {
                // Diagnostic-only check, run just when trace logging is on because it compares
                // every update with every other one; it logs but still passes the message on
                // unchanged.
                if (logger.IsTraceEnabled)
                {
                    foreach (var part in message.Updates)
                    {
                        // Prices are treated as equal when they differ by less than
                        // double.Epsilon, that is, only when they are exactly equal.
                        if (message.Updates.Count(u => u.HalfQuote != null &&
                                                      Math.Abs(u.HalfQuote.Price - part.HalfQuote.Price) < double.Epsilon) > 1)
                        {
                            logger.Trace("invalid level2 update: more than 1 update with the same price detected");
                        }
                    }
                }

                level2Cache.HandleL2QuoteUpdateCache(message);
                InvokeEventHandlers(tickerToL2QuoteUpdateSource, message.Symbol, message, m => new L2QuoteUpdateEventArgs(m));
            }
        }

        /// <summary>
        /// Adds the handler and, if it is the first on this source, asks the server for level-1
        /// data. The four level-1 kinds share one server subscription, so
        /// SubscribeLevel1FromServers returns early when another kind already subscribed the
        /// ticker. Returns the source so callers can replay cached data with it as sender.
        /// </summary>
        private EventSource<T> AddLevel1Handler<T>([NotNull]ConcurrentDictionary<string, EventSource<T>> sourceDict, [NotNull]string ticker, [NotNull]EventHandler<T> handler) where T : EventArgs
        {
            if (string.IsNullOrEmpty(ticker))
            {
                throw new ArgumentOutOfRangeException("ticker", "Cannot subscribe empty ticker.");
            }

            var source = sourceDict.GetOrAdd(ticker, EventSourceFactory<T>);
            // Locking the source keeps the count check and the server subscription atomic against
            // a concurrent add or remove for the same kind and ticker.
            lock (source)
            {
                var firstHandler = source.AddHandler(handler);
                logger.Debug("AddLevel1Handler<{3}>. firstHandler={0}, count={1}, ticker={2}", firstHandler, source.Count, ticker, typeof(T).Name);
                if (firstHandler)
                {
                    try
                    {
                        SubscribeLevel1FromServers(ticker);
                    }
                    catch
                    {
                        source.RemoveHandler(handler);
                        throw;
                    }
                }
            }
            return source;
        }

        /// <summary>
        /// Level 2 keeps snapshot and update handlers in two dictionaries that must stay paired per
        /// ticker; both entries are created together, and only the snapshot source's count drives
        /// the server subscription.
        /// </summary>
        private EventSource<T> AddLevel2Handler<T, T2>(
            ConcurrentDictionary<string, EventSource<T>> sourceDict,
            ConcurrentDictionary<string, EventSource<T2>> updateSourceDict,
            string ticker,
            EventHandler<T> handler,
            EventHandler<T2> updateHandler,
            out bool firstHandler) where T : EventArgs where T2 : EventArgs
        {
            if (string.IsNullOrEmpty(ticker))
            {
                throw new ArgumentOutOfRangeException("ticker", "Cannot subscribe empty ticker.");
            }

            var source = sourceDict.GetOrAdd(ticker, EventSourceFactory<T>);
            var updateSource = updateSourceDict.GetOrAdd(ticker, EventSourceFactory<T2>);
            // The snapshot source's lock guards both sources; the update source is only ever
            // changed under it.
            lock (source)
            {
                firstHandler = source.AddHandler(handler);
                updateSource.AddHandler(updateHandler);
                logger.Debug("AddLevel2Handler<{3},{4}>. firstHandler={0}, count={1}, ticker={2}", firstHandler, source.Count, ticker, typeof(T).Name, typeof(T2).Name);
                if (firstHandler)
                {
                    try
                    {
                        SubscribeL2QuoteSnapShotFromServers(ticker);
                    }
                    catch
                    {
                        source.RemoveHandler(handler);
                        updateSource.RemoveHandler(updateHandler);
                        throw;
                    }
                }
            }
            return source;
        }

        /// <summary>
        /// Removing a handler that is not there or from an unknown ticker is harmless; only when
        /// the removal reports the last handler is the global unsubscribe attempted.
        /// </summary>
        private void RemoveLevel1Handler<T>([NotNull]ConcurrentDictionary<string, EventSource<T>> sourceDict, [NotNull]string ticker, [NotNull]EventHandler<T> handler) where T: EventArgs
        {
            if (string.IsNullOrEmpty(ticker))
            {
                throw new ArgumentOutOfRangeException("ticker", "Cannot unsubscribe empty ticker.");
            }

            EventSource<T> source;
            if (!sourceDict.TryGetValue(ticker, out source))
            {
                return;
            }

            bool lastHandler;
            lock (source)
            {
                lastHandler = source.RemoveHandler(handler);
                logger.Debug("RemoveLevel1Handler<{3}>. lastHandler={0}, count={1}, ticker={2}", lastHandler, source.Count, ticker, typeof(T).Name);
            }

            // Runs outside the source lock because UnsubscribeLevel1FromServers takes the locks of
            // all four level-1 sources itself.
            if (lastHandler)
            {
                UnsubscribeLevel1FromServers(ticker);
            }
        }

        private void RemoveLevel2Handler<T, T2>(
            ConcurrentDictionary<string, EventSource<T>> sourceDict,
            ConcurrentDictionary<string, EventSource<T2>> updateSourceDict,
            string ticker,
            EventHandler<T> handler,
            EventHandler<T2> updateHandler) where T : EventArgs where T2 : EventArgs
        {
            if (string.IsNullOrEmpty(ticker))
            {
                throw new ArgumentOutOfRangeException("ticker", "Cannot unsubscribe empty ticker.");
            }

            EventSource<T> source;
            if (!sourceDict.TryGetValue(ticker, out source))
            {
                return;
            }

            // AddLevel2Handler always creates both entries, so a snapshot source without its
            // update source is treated as a broken invariant.
            EventSource<T2> updateSource;
            if (!updateSourceDict.TryGetValue(ticker, out updateSource))
            {
                throw new InvalidOperationException("Level 2 source dictionaries are out of sync.");
            }

            bool lastHandler;
            lock (source)
            {
                lastHandler = source.RemoveHandler(handler);
                updateSource.RemoveHandler(updateHandler);
                logger.Debug("RemoveLevel2Handler<{3},{4}>. lastHandler={0}, count={1}, ticker={2}", lastHandler, source.Count, ticker, typeof(T).Name, typeof(T2).Name);
                // Unlike level 1, the server unsubscribe runs inside the lock, since only this one
                // source decides whether level-2 data is still needed.
                if (lastHandler)
                {
                    UnsubscribeL2QuoteSnapShotFromServers(ticker);
                }
            }
        }

        public void SubscribeMarketPrint([NotNull] string ticker, [NotNull] EventHandler<MarketPrintEventArgs> handler)
        {
            AddLevel1Handler(tickerToMarketPrintSource, ticker, handler);
        }

        public void SubscribeBidAskQuote(string ticker, [NotNull] EventHandler<BidAskQuoteEventArgs> handler)
        {
            AddLevel1Handler(tickerToBidAskQuoteSource, ticker, handler);
        }

        /// <summary>
        /// The new handler alone gets the currently cached quote right away, with the shared source
        /// as sender; existing handlers are not re-notified.
        /// </summary>
        public void SubscribeLevel1Quote(string ticker, [NotNull] EventHandler<Level1QuoteEventArgs> handler)
        {
            var source = AddLevel1Handler(tickerToLevel1QuoteSource, ticker, handler);
            HandleLevel1QuoteFromCache(source, ticker, handler);
        }

        /// <summary>
        /// Works only for tickers that have had a level-1 quote source created; otherwise nothing
        /// is called.
        /// </summary>
        public void GetLevel1QuoteFromCache(string ticker, [NotNull] EventHandler<Level1QuoteEventArgs> handler)
        {
            EventSource<Level1QuoteEventArgs> source;
            if (tickerToLevel1QuoteSource.TryGetValue(ticker, out source))
            {
                HandleLevel1QuoteFromCache(source, ticker, handler);
            }
        }

        /// <summary>
        /// Nothing is delivered when the cache has no entry or holds a null quote.
        /// </summary>
        private void HandleLevel1QuoteFromCache(EventSource<Level1QuoteEventArgs> source, string ticker, EventHandler<Level1QuoteEventArgs> handler)
        {
            Level1Quote quote;
            if (!level1Cache.TryGetLevel1Quote(ticker, ticker.GetMarket(), out quote))
            {
                return;
            }
            if (quote == null)
            {
                return;
            }
            handler(source, new Level1QuoteEventArgs(quote));
        }

        public void SubscribeImbalances(string ticker, [NotNull] EventHandler<ImbalanceUpdateEventArgs> handler)
        {
            AddLevel1Handler(tickerToImbalanceSource, ticker, handler);
        }

        /// <summary>
        /// A first subscriber starts a new server subscription; later subscribers get the cached
        /// snapshots replayed to their own handler at once, since live updates alone would not give
        /// them the book built so far.
        /// </summary>
        public void SubscribeLevel2Quotes(string ticker, [NotNull] EventHandler<L2QuoteSnapShotEventArgs> snapshotHandler, [NotNull] EventHandler<L2QuoteUpdateEventArgs> updateHandler)
        {
            bool firstHandler;
            var source = AddLevel2Handler(
                tickerToL2QuoteSnapShotSource,
                tickerToL2QuoteUpdateSource,
                ticker, 
                snapshotHandler, updateHandler,
                out firstHandler
            );

            if (!firstHandler)
            {
                GetLevel2QuotesFromCacheInternal(source, ticker, snapshotHandler);
            }
        }

        public void GetLevel2QuotesFromCache(string ticker, [NotNull] EventHandler<L2QuoteSnapShotEventArgs> snapshotHandler)
        {
            EventSource<L2QuoteSnapShotEventArgs> source;
            if (tickerToL2QuoteSnapShotSource.TryGetValue(ticker, out source))
            {
                GetLevel2QuotesFromCacheInternal(source, ticker, snapshotHandler);
            }
        }

        /// <summary>
        /// Each cached snapshot is delivered separately to the single handler; a null list delivers
        /// nothing.
        /// </summary>
        private void GetLevel2QuotesFromCacheInternal(EventSource<L2QuoteSnapShotEventArgs> source, string ticker, [NotNull] EventHandler<L2QuoteSnapShotEventArgs> snapshotHandler)
        {
            var snapshots = level2Cache.GetLevel2QuoteSnapshotList(ticker);
            if (snapshots == null)
                return;

            foreach (var l2QuoteSnapShot in snapshots)
            {
                snapshotHandler(source, new L2QuoteSnapShotEventArgs(l2QuoteSnapShot));
            }
        }

        public void UnsubscribeMarketPrint(string ticker, [NotNull] EventHandler<MarketPrintEventArgs> handler)
        {
            RemoveLevel1Handler(tickerToMarketPrintSource, ticker, handler);
        }

        public void UnsubscribeBidAskQuote(string ticker, [NotNull] EventHandler<BidAskQuoteEventArgs> handler)
        {
            RemoveLevel1Handler(tickerToBidAskQuoteSource, ticker, handler);
        }

        public void UnsubscribeLevel1Quote(string ticker, [NotNull] EventHandler<Level1QuoteEventArgs> handler)
        {
            RemoveLevel1Handler(tickerToLevel1QuoteSource, ticker, handler);
        }

        public void UnsubscribeImbalances(string ticker, [NotNull] EventHandler<ImbalanceUpdateEventArgs> handler)
        {
            RemoveLevel1Handler(tickerToImbalanceSource, ticker, handler);
        }

        public void UnsubscribeLevel2Quotes(string ticker, [NotNull] EventHandler<L2QuoteSnapShotEventArgs> snapshotHandler, [NotNull] EventHandler<L2QuoteUpdateEventArgs> updateHandler )
        {
            RemoveLevel2Handler(
                tickerToL2QuoteSnapShotSource,
                tickerToL2QuoteUpdateSource,
                ticker,
                snapshotHandler, updateHandler
                );
        }

        /// <summary>
        /// Only null is rejected with an exception; an empty or otherwise invalid ticker fails
        /// TickersValidator and is skipped with a warning.
        /// </summary>
        public void RequestHistory(string ticker, EventHandler<PrintsHistoryResponseEventArgs> handler)
        {
            if (ticker == null)
            {
                throw new ArgumentOutOfRangeException("ticker", "Cannot request empty ticker.");
            }

            if (!TickersValidator.IsValid(ticker))
            {
                logger.Warn("History requesting for invalid ticker '{0}' skipped", ticker);
                return;
            }

            // Callers arriving while a request is pending join the same source and all get the one
            // reply, since only the first handler triggers a request.
            var source = tickerToHistoryResponseSource.GetOrAdd(ticker, EventSourceFactory<PrintsHistoryResponseEventArgs>);
            var firstHandler = source.AddHandler(handler);
            if (firstHandler)
            {
                RequestHistoryFromServers(ticker);
            }
        }

        /// <summary>
        /// The check, limit, cache enabling and set insert happen under the set's lock, so two
        /// kinds subscribing the same ticker at once send a single request and the limit counts a
        /// consistent set.
        /// </summary>
        private void SubscribeLevel1FromServers(string ticker)
        {
            lock (subscribedLevel1Tickers)
            {
                if (subscribedLevel1Tickers.Contains(ticker))
                {
                    logger.Debug("Level1 subscription for ticker={0} already exists.", ticker);
                    return;
                }
                // Throws before anything changes, so a rejected ticker is neither enabled in the
                // cache nor recorded.
                CheckLimits(DataTypes.L1, ticker);
                level1Cache.Enable(ticker);
                subscribedLevel1Tickers.Add(ticker);    
            }

            var request = new DataSubscriptionRequest
            {
                Symbol = ticker,
                Subscribe = true,
                DataType = DataTypes.L1,
            };
            // The returned task is not awaited; it only logs whether the server answered within
            // the timeout.
            PrepareWaitForResponse<DataSubscriptionResponse>(request.RequestId);

            bus.SendTo(request, ChannelNames.DataServerChannel);

            logger.Debug("DataSubscriptionRequest send to DataServer. Ticker={0}, DataType=Level1", ticker);
        }

        /// <summary>
        /// Shared by all four level-1 kinds: the server subscription ends only when none of them
        /// has handlers left.
        /// </summary>
        private void UnsubscribeLevel1FromServers(string ticker)
        {
            if (ticker == null)
            {
                throw new ArgumentOutOfRangeException("ticker", "Cannot unsubscribe empty ticker.");
            }

            logger.Debug("Global level1 unsubscribe for symbol={0}", ticker);
            // GetOrAdd is used so there is always an object to lock, even for kinds never
            // subscribed for this ticker.
            var bidAsks = tickerToBidAskQuoteSource.GetOrAdd(ticker, EventSourceFactory<BidAskQuoteEventArgs>);
            var level1Quotes = tickerToLevel1QuoteSource.GetOrAdd(ticker, EventSourceFactory<Level1QuoteEventArgs>);
            var marketPrints = tickerToMarketPrintSource.GetOrAdd(ticker, EventSourceFactory<MarketPrintEventArgs>);
            var imbalances = tickerToImbalanceSource.GetOrAdd(ticker, EventSourceFactory<ImbalanceUpdateEventArgs>);

            // All four sources are locked so no kind can gain a handler between the HasHandlers
            // check and the unsubscribe request being sent.
            lock (bidAsks)
            lock (level1Quotes)
            lock (marketPrints)
            lock (imbalances)
            {
                lock (subscribedLevel1Tickers)
                {
                    // A ticker that never got a server subscription, for instance because the
                    // limit check failed, sends no unsubscribe.
                    if (!subscribedLevel1Tickers.Contains(ticker))
                    {
                        logger.Debug("Global level1 unsubscribe for symbol={0} stopped. Reason:\"hasn't been subscribed\"", ticker);
                        return;
                    }

                    if (bidAsks.HasHandlers || level1Quotes.HasHandlers || marketPrints.HasHandlers || imbalances.HasHandlers)
                    {
                        logger.Debug("Global level1 unsubscribe for symbol={0} stopped. Reason: \"still required\"", ticker);
                        return; // still required by some subscribers not covered by subscribedTickers caching
                    }

                    // The cache is disabled and the ticker forgotten before the request goes out,
                    // so a login during the send will not resubscribe it.
                    level1Cache.Disable(ticker);
                    subscribedLevel1Tickers.Remove(ticker);
                }
                var request = new DataSubscriptionRequest
                {
                    Symbol = ticker,
                    Subscribe = false,
                    DataType = DataTypes.L1,
                };
                PrepareWaitForResponse<DataSubscriptionResponse>(request.RequestId);

                bus.SendTo(request, ChannelNames.DataServerChannel);

                logger.Debug("DataSubscriptionRequest (Subscribe = false) send to DataServer. Ticker={0}, DataType=Level1", ticker);
            }
        }

        private void RequestHistoryFromServers(string ticker)
        {
            var request = new PrintsHistoryRequest
            {
                Symbol = ticker,
                RequestId = Guid.NewGuid()
            };
            // The history reply is handled on the continuation thread. A timeout gives null, and
            // the pending source is then dropped so a later request for the ticker is sent again.
            PrepareWaitForResponse<PrintsHistoryResponse>(request.RequestId).ContinueWith(t =>
            {
                EventSource<PrintsHistoryResponseEventArgs> pending;
                if (t.Result == null)
                    tickerToHistoryResponseSource.TryRemove(ticker, out pending);
                else
                    HandlePrintsHistoryResponse(t.Result);
            });

            // The wait is prepared before the request is sent, so a reply can be matched from the
            // moment the request leaves.
            bus.SendTo(request, ChannelNames.DataServerChannel);

            logger.Debug("HistoryRequest sent to DataServer. Ticker={0}", ticker);
        }

        /// <summary>
        /// Same pattern as level 1: only tickers not yet in the set are limit-checked, enabled in
        /// the cache and sent to the server.
        /// </summary>
        private void SubscribeL2QuoteSnapShotFromServers(string ticker)
        {
            if (ticker == null)
            {
                throw new ArgumentOutOfRangeException("ticker", "Cannot subscribe empty ticker.");
            }

            lock (subscribedLevel2Tickers)
            {
                if (subscribedLevel2Tickers.Contains(ticker))
                {
                    logger.Debug("Level2 subscription for Ticker={0} already exists.", ticker);
                    return;
                }
                CheckLimits(DataTypes.L2, ticker);
                level2Cache.Enable(ticker);
                subscribedLevel2Tickers.Add(ticker);
            }

            var request = new DataSubscriptionRequest
            {
                Symbol = ticker,
                Subscribe = true,
                DataType = Common.Transport.Tcp.Messages.Data.DataTypes.L2,
            };
            PrepareWaitForResponse<DataSubscriptionResponse>(request.RequestId);

            bus.SendTo(request, ChannelNames.DataServerChannel);

            logger.Debug("DataSubscriptionRequest send to DataServer. Ticker={0}, DataType=Level2", ticker);
        }

        /// <summary>
        /// Only tickers present in the set are unsubscribed; the cache is disabled and the ticker
        /// removed under the lock before the request is sent.
        /// </summary>
        private void UnsubscribeL2QuoteSnapShotFromServers(string ticker)
        {
            if (ticker == null)
            {
                throw new ArgumentOutOfRangeException("ticker", "Cannot unsubscribe empty ticker");
            }

            logger.Debug("Global level2 unsubscribe for symbol={0}", ticker);
            lock (subscribedLevel2Tickers)
            {
                if (!subscribedLevel2Tickers.Contains(ticker))
                {
                    logger.Debug("Global level2 unsubscribe for symbol={0} stopped. Reason:\"hasn't been subscribed\"", ticker);
                    return;
                }
                level2Cache.Disable(ticker);
                subscribedLevel2Tickers.Remove(ticker);
            }

            var request = new DataSubscriptionRequest
            {
                Symbol = ticker,
                Subscribe = false,
                DataType = Common.Transport.Tcp.Messages.Data.DataTypes.L2,
            };
            PrepareWaitForResponse<DataSubscriptionResponse>(request.RequestId);

            bus.SendTo(request, ChannelNames.DataServerChannel);

            logger.Debug("DataSubscriptionRequest (Subscribe=false) send to DataServer. Ticker={0}, DataType=Level2", ticker);
        }

        /// <summary>
        /// Runs under the lock of the set it counts. Throws DataSubscriptionError when no user is
        /// logged in, when the user has no data parameters for the ticker's market, or when the
        /// limit is reached; the last two also raise SubscriptionError first.
        /// </summary>
        private void CheckLimits(DataTypes type, string ticker)
        {
            var username = currentUserService.FindLoginSync();
            if (username == null)
            {
                throw new DataSubscriptionError("No logged in user");
            }

            var segment = ticker.GetMarket();
            // The market from the ticker is mapped through the current trading mode before the
            // parameter lookup, so the same ticker can find different limits in different modes.
            TradingMarkets marketId = segment.ToTradingMarket(tradingModeIdentity.TradingMode);
            var dataParams = dataParametersProvider.FindParameters(username, marketId.ToGuid());
            if (dataParams == null)
            {
                logger.Debug("No data parameters for {0} at {1}", username, marketId);
                RaiseSubscriptionError(new NoDataParametersEventArgs(ticker, type, marketId));
                throw new DataSubscriptionError(string.Format("{0} have no data parameters for {1} market", username, marketId));
            }

            int limit, tickersCount;
            switch (type)
            {
                case DataTypes.L1:
                    limit = dataParams.Level1Limit;
                    tickersCount = subscribedLevel1Tickers.Count;
                    break;
                case DataTypes.L2:
                    limit = dataParams.Level2Limit;
                    tickersCount = subscribedLevel2Tickers.Count;
                    break;
                // Only L1 and L2 have limits; any other type is rejected.
                default:
                    throw new ArgumentOutOfRangeException("type");
            }

            // The count excludes the ticker being added, so with a limit of 3 and 3 tickers
            // subscribed the fourth is refused, and a limit of 0 refuses every subscription.
            if (tickersCount >= limit)
            {
                logger.Warn("User {0} is not allowed to watch more than {1} {2} tickers simultaneously.", username, limit, type);
                RaiseSubscriptionError(new SubscriptionLimitReachedEventArgs(ticker, type, limit));
                throw new DataSubscriptionError(string.Format("User {0} exceeded {1} subscriptions limit ({2})", username, type, limit));
            }
        }

        public event Action<SubscriptionErrorEventArgs> SubscriptionError;

        private void RaiseSubscriptionError(SubscriptionErrorEventArgs args)
        {
            // Copying the delegate first means the null check and the call see the same value even
            // if a handler unsubscribes in between.
            var handler = SubscriptionError;
            if (handler != null) handler(args);
        }

        /// <summary>
        /// Waits up to ResponseTimeoutMilliseconds for the reply to requestId. The task result is
        /// null on a timeout or when the reply is not of type T.
        /// </summary>
        private Task<T> PrepareWaitForResponse<T>(Guid requestId) where T : class, IResponseMessage
        {
            // The inner task's result is the reply or null; casting with as turns a reply of
            // another type into null as well.
            return responseService
                .GetResponseHandle(requestId, ResponseTimeoutMilliseconds)
                .ContinueWith(r =>
                {
                    this.LogResult(r, requestId);
                    return r.Result as T;
                });
        }

        /// <summary>
        /// A null result is the only signal for a timeout or lost reply; this only logs and never
        /// throws.
        /// </summary>
        private void LogResult(Task<IResponseMessage> response, Guid requestId)
        {
            if (response.Result == null)
            {
                logger.Info("Response timed out or lost for request {0}", requestId);
            }
            else
            {
                logger.Debug("Response recieved for request {0}", requestId);
            }
        }
    }
}
