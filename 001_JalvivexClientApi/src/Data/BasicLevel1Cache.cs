/*
 * Keeps the latest Level1 snapshot for each enabled ticker and patches it in place as prints,
 * bid/ask quotes and imbalances arrive. A ticker is enabled when its key exists in the cache;
 * until the first full snapshot arrives its value is null, and partial updates for it are dropped.
 * FindLevel1Quote answers from the cache or queues a one-shot handler that HandleLevel1Quote runs
 * when the snapshot arrives. Quote changes also go to per-symbol subscribers through EventSource
 * instances. One lock on the cache dictionary guards the cache, the pending handlers and their
 * disposal records; imbalances have their own lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Jalvivex.Risks;
using NLog;

namespace Jalvivex.ClientApi.Data
{
    public class BasicLevel1Cache : ILevel1PushProvider, ILevel1Provider, ILevel1UpdatesProvider
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Key present means enabled; a null value means enabled but no snapshot received yet. This
        /// dictionary instance is also the lock object for _pushHandlers.
        /// </summary>
        private readonly Dictionary<string, Level1Quote> _level1Cache = new Dictionary<string, Level1Quote>();
        /// <summary>
        /// One-shot handlers waiting for a ticker's first snapshot; a ticker's list is detached as
        /// a whole when that snapshot is handled.
        /// </summary>
        private readonly Dictionary<string, List<Level1QuoteHandler>> _pushHandlers = new Dictionary<string, List<Level1QuoteHandler>>();
        /// <summary>
        /// Latest imbalance per symbol, stored whether or not the symbol is enabled.
        /// </summary>
        private readonly Dictionary<string, NYSEImbalanceUpdate> _imbalancesCache = new Dictionary<string, NYSEImbalanceUpdate>();
        /// <summary>
        /// Per-symbol event sources, read and written without the cache lock; entries are not
        /// removed here, even when their last handler is.
        /// </summary>
        private readonly ConcurrentDictionary<string, EventSource<QuoteUpdatedEventArgs>> _eventSources = new ConcurrentDictionary<string, EventSource<QuoteUpdatedEventArgs>>();

        public void Enable(string ticker)
        {
            lock (_level1Cache)
            {
                // Dictionary.Add throws ArgumentException if the ticker is already enabled, so
                // each Enable must be paired with a Disable before enabling again.
                _level1Cache.Add(ticker, null);
            }
        }

        public void Disable(string ticker)
        {
            lock (_level1Cache)
            {
                // Drops the snapshot, so later updates for this ticker are ignored; pending push
                // handlers are left in place.
                _level1Cache.Remove(ticker);
            }
        }

        public bool TryGetLevel1Quote(string ticker, MajorMarkets market, out Level1Quote quote)
        {
            if (String.IsNullOrEmpty(ticker))
            {
                logger.Error("Cannot get level1 quote for the empty ticker");
                quote = null;
                return true;
            }

            lock (_level1Cache)
            {
                // This also returns true with a null quote when the ticker is enabled but has no
                // snapshot yet, so callers must check the quote as well as the result.
                if (_level1Cache.TryGetValue(ticker, out Level1Quote q))
                {
                    quote = q;
                    return true;
                }
            }

            quote = null;
            return false;
        }

        #region Warmup loop events support

        public event EventHandler<QuoteUpdatedEventArgs> QuoteUpdated;

        public void Subscribe(string symbol, EventHandler<QuoteUpdatedEventArgs> action)
        {
            // The first subscription for a symbol creates its event source with the handler; later
            // ones add the handler to the existing source.
            _eventSources.AddOrUpdate(symbol, t =>
                                               {
                                                   var src = new EventSource<QuoteUpdatedEventArgs>();
                                                   src.AddHandler(action);
                                                   return src;
                                               },
                (t, val) =>
                {
                    val.AddHandler(action);
                    return val;
                });
        }

        public void Unsubscribe(string symbol, EventHandler<QuoteUpdatedEventArgs> action)
        {
            // Unsubscribing from an unknown symbol does nothing; a source left with no handlers
            // stays in the dictionary.
            if (!_eventSources.TryGetValue(symbol, out var src))
                return;
            src.RemoveHandler(action);
        }

        private void HandleQuoteUpdateEvent(QuoteUpdatedEventArgs args)
        {
            // NothingChanged updates are dropped before they reach any subscriber.
            if (args.PriceChangedType == PricesChangeType.NothingChanged) return;
            if (_eventSources.TryGetValue(args.Symbol, out var src))
            {
                src.RaiseEvent(args);
            }
        }

        #endregion

        /// <summary>
        /// Returns null when the ticker is empty or when the handler was already called from the
        /// cache; otherwise the returned object cancels the pending handler on Dispose.
        /// </summary>
        public IDisposable FindLevel1Quote(string ticker, Level1QuoteHandler quoteHandler)
        {
            if (String.IsNullOrEmpty(ticker))
            {
                logger.Error("Cannot get level1 quote for the empty ticker");
                return null;
            }

            lock (_level1Cache)
            {
                // An enabled ticker without a snapshot counts as not cached, so the call falls
                // through to queueing. On a hit the handler runs while the cache lock is held.
                if (_level1Cache.TryGetValue(ticker, out Level1Quote value) && value != null)
                {
                    quoteHandler(ticker, value);
                    return null;
                }

                // quote not cached, add handler to _pushHandlers
                if (!_pushHandlers.TryGetValue(ticker, out List<Level1QuoteHandler> handlersList))
                {
                    handlersList = new List<Level1QuoteHandler>();
                    _pushHandlers.Add(ticker, handlersList);
                }

                handlersList.Add(quoteHandler);
                // Raised for every queued handler, even when the ticker already had handlers
                // pending, and while the lock is still held.
                Level1QuoteRequested.Raise(this, new Level1QuoteRequestedEventArgs(ticker));
                // If the snapshot arrives first, the list has already been detached from
                // _pushHandlers, so a later Dispose only removes the handler from that detached
                // list.
                return new Level1PushHandlerRecord(handlersList, quoteHandler, _level1Cache);
            }
        }

        public event EventHandler<Level1QuoteRequestedEventArgs> Level1QuoteRequested;

        public void HandleMarketPrint(MarketPrint message)
        {
            var symbol = message.Symbol;
            Level1Quote quote;
            lock (_level1Cache)
            {
                if (!_level1Cache.ContainsKey(symbol))
                    return;

                // A print that arrives between Enable and the first snapshot is discarded.
                if (_level1Cache[symbol] == null)
                {
                    logger.Warn("Got MarketPrint for ticker {0} but no level1 snapshot present", symbol);
                    return;
                }

                quote = _level1Cache[symbol];
                // Mutates the cached instance, so any caller already holding this quote object
                // sees the new print.
                quote.LastPrint = message;
            }

            // The quote updated under the lock is the one passed, even if a concurrent Disable or
            // new snapshot has changed the cache entry since.
            HandleQuoteUpdateEvent(new QuoteUpdatedEventArgs(message.Symbol, QuoteUpdateType.MarketPrint, PricesChangeType.MarketPrintChanged,
                                                             quote, symbol.GetMarket()));
        }

        public void HandleLevel1Quote(Level1Quote message)
        {
            logger.Trace("Handling L1 quote for {0}", message.Symbol);
            var symbol = message.Symbol;
            Level1QuoteHandler[] handlers = null;
            lock (_level1Cache)
            {
                {
                    // Only enabled tickers are cached, but pending handlers and subscribers are
                    // still served for a ticker that is not enabled.
                    if (_level1Cache.ContainsKey(symbol))
                        _level1Cache[symbol] = message;
                }

                if (_pushHandlers.TryGetValue(symbol, out List<Level1QuoteHandler> handlersList))
                {
                    // Handlers are copied and detached under the lock so each runs only once, and
                    // they run outside the lock.
                    handlers = handlersList.ToArray();
                    _pushHandlers.Remove(symbol);
                }
            }

            // Subscribers are notified before the one-shot handlers run.
            HandleQuoteUpdateEvent(new QuoteUpdatedEventArgs(message.Symbol, QuoteUpdateType.WholeLevel1, PricesChangeType.BothChanged, message,
                                                              symbol.GetMarket()));

            if (handlers != null)
                foreach (var handler in handlers)
                    handler(symbol, message);
        }

        public void HandleBidAskQuote(BidAskQuote message, BidAskDirection direction)
        {
            var symbol = message.Symbol;
            Level1Quote quote;
            lock (_level1Cache)
            {
                {
                    if (!_level1Cache.ContainsKey(symbol))
                        return;
                    if (_level1Cache[symbol] == null)
                    {
                        logger.Warn("Got BidAsk for ticker {0} but no level1 snapshot present", symbol);
                        return;
                    }

                    quote = _level1Cache[symbol];
                    // Same pattern as HandleMarketPrint: the bid/ask is written into the existing
                    // snapshot, and it is dropped if no snapshot exists yet.
                    quote.Quote = message;
                }
            }

            HandleQuoteUpdateEvent(new QuoteUpdatedEventArgs(message.Symbol, QuoteUpdateType.BidAsk, PricesChangeType.BidAskChanged,
                                                             quote, symbol.GetMarket()));
        }

        public void HandleImbalanceUpdate(NYSEImbalanceUpdate message)
        {
            var symbol = message.Symbol;
            lock (_imbalancesCache)
            {
                // The imbalance is recorded first so GetImbalances returns it even when the symbol
                // has no snapshot.
                _imbalancesCache[message.Symbol] = message;
            }

            lock (_level1Cache)
            {
                if (!_level1Cache.ContainsKey(symbol) || _level1Cache[symbol] == null) return;

                // Only the current snapshot object gets the imbalance; a snapshot that replaces it
                // later does not inherit it.
                _level1Cache[symbol].ImbalanceUpdate = message;
            }
        }

        public List<NYSEImbalanceUpdate> GetImbalances()
        {
            List<NYSEImbalanceUpdate> imbalances;
            lock (_imbalancesCache)
            {
                // Returns a copy, so callers can enumerate it without holding the lock.
                imbalances = _imbalancesCache.Values.ToList();
            }
            return imbalances;
        }

        /// <summary>
        /// Returned by FindLevel1Quote to remove a queued handler before it fires.
        /// </summary>
        private sealed class Level1PushHandlerRecord : IDisposable
        {
            private readonly List<Level1QuoteHandler> listToRemoveFrom;
            private readonly Level1QuoteHandler handlerToRemove;
            /// <summary>
            /// This is the cache dictionary itself, so removal is ordered with FindLevel1Quote and
            /// HandleLevel1Quote.
            /// </summary>
            private readonly object operationSync;

            public Level1PushHandlerRecord(
                List<Level1QuoteHandler> listToRemoveFrom, Level1QuoteHandler handlerToRemove,
                object operationSync)
            {
                this.listToRemoveFrom = listToRemoveFrom;
                this.handlerToRemove = handlerToRemove;
                this.operationSync = operationSync;
            }

            #region IDisposable implementation

            public void Dispose()
            {
                lock (operationSync)
                {
                    listToRemoveFrom.Remove(handlerToRemove);
                }
            }

            #endregion
        }
    }
}
