/*
 * Wraps an IDataService so that bid-ask and market-print subscribe and unsubscribe calls which
 * fail with DataSubscriptionError before their market's parameters have arrived are queued instead
 * of failing. Each public method first calls the data service directly and returns a task. That
 * task completes at once on success and faults if the market already has parameters. Otherwise the
 * request is stored with its TaskCompletionSource in one of four pending lists. When the provider
 * reports a market's first parameters, OnProviderParametersChanged records the market and
 * Resubscribe replays the matching entries, completing or faulting their tasks. The four lists are
 * only read or changed under _subLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalvivex.ClientApi.Data.Events;
using Jalvivex.ClientApi.Users;
using Jalvivex.Common.Threading;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Common.Utils;
using NLog;

namespace Jalvivex.ClientApi.Data
{
    public class LazyDataService : IDisposable
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly IDataService _dataService;
        private readonly IParametersProvider<ImmutableDataParameters> _provider;

        /// <summary>
        /// Pending bid-ask subscribe and unsubscribe requests whose first attempt failed while
        /// their market had no parameters; each entry keeps the caller's task open until a retry
        /// settles it.
        /// </summary>
        private readonly ICollection<DelayedSubscription<BidAskQuoteEventArgs>> _bidaskDelayedSubscriptionSymbols =
            new List<DelayedSubscription<BidAskQuoteEventArgs>>();

        private readonly ICollection<DelayedSubscription<BidAskQuoteEventArgs>> _bidaskDelayedUnSubscriptionSymbols =
            new List<DelayedSubscription<BidAskQuoteEventArgs>>();

        /// <summary>
        /// Same pair of pending queues for market-print requests.
        /// </summary>
        private readonly ICollection<DelayedSubscription<MarketPrintEventArgs>> _printDelayedSubscriptionSymbols =
            new List<DelayedSubscription<MarketPrintEventArgs>>();

        private readonly ICollection<DelayedSubscription<MarketPrintEventArgs>> _printDelayedUnSubscriptionSymbols =
            new List<DelayedSubscription<MarketPrintEventArgs>>();

        /// <summary>
        /// Static, so one lock serializes pending-list access across every LazyDataService
        /// instance, although each instance has its own lists.
        /// </summary>
        private static readonly object _subLock = new object();
        /// <summary>
        /// Markets for which at least one parameters event has been seen; markets are only ever
        /// added, so once a market is here later failures for its symbols fault at once instead of
        /// queueing.
        /// </summary>
        private readonly ConcurrentHashSet<Config.Enums.MajorMarkets> _parametersArrived = new ConcurrentHashSet<Config.Enums.MajorMarkets>();

        public LazyDataService(IDataService dataService, IParametersProvider<ImmutableDataParameters> provider)
        {
            _dataService = dataService;
            _provider = provider;
            // Removed again in Dispose; until then the provider holds this instance through the
            // handler.
            _provider.ParametersChanged += OnProviderParametersChanged;
        }

        public void Dispose()
        {
            _provider.ParametersChanged -= OnProviderParametersChanged;
        }

        private void OnProviderParametersChanged(object sender, ParametersChangedEventArgs<ImmutableDataParameters> e)
        {
            var market = e.Key.SegmentId.ToMajorMarket();
            // TryAdd succeeds only on a market's first event, so repeated parameter changes for
            // the same market trigger no further retries.
            if (!_parametersArrived.TryAdd(market))
            {
                return;
            }
            // Reads the pending lists under the lock; Resubscribe takes the lock before it
            // changes them.
            if (!NotNeededSubscription(market))
            {
                Resubscribe();
            }
        }

        /// <summary>
        /// True when no pending entry in any list belongs to the market, including when all four
        /// lists are empty; e.g. with one queued bid-ask subscription on another market, every All
        /// check holds and the caller skips Resubscribe.
        /// </summary>
        private bool NotNeededSubscription(Config.Enums.MajorMarkets market)
        {
            lock (_subLock)
            {
                return _bidaskDelayedSubscriptionSymbols.All(s => s.Symbol.GetMarket() != market)
                    && _bidaskDelayedUnSubscriptionSymbols.All(s => s.Symbol.GetMarket() != market)
                    && _printDelayedSubscriptionSymbols.All(s => s.Symbol.GetMarket() != market)
                    && _printDelayedUnSubscriptionSymbols.All(s => s.Symbol.GetMarket() != market);
            }
        }

        /// <summary>
        /// Replays the queues in a fixed order under one lock, so a queued bid-ask subscribe is
        /// retried before a queued bid-ask unsubscribe whatever order they were queued in.
        /// </summary>
        private void Resubscribe()
        {
            lock (_subLock)
            {
                TryFulfill(_bidaskDelayedSubscriptionSymbols, (t, handle) => _dataService.SubscribeBidAskQuote(t, handle));
                TryFulfill(_bidaskDelayedUnSubscriptionSymbols, (t, handle) => _dataService.UnsubscribeBidAskQuote(t, handle));
                TryFulfill(_printDelayedSubscriptionSymbols, (t, handle) => _dataService.SubscribeMarketPrint(t, handle));
                TryFulfill(_printDelayedUnSubscriptionSymbols, (t, handle) => _dataService.UnsubscribeMarketPrint(t, handle));
            }
        }

        /// <summary>
        /// Retries every queued entry whose market has parameters, not only the market that raised
        /// the event; callers must hold _subLock, as Resubscribe does.
        /// </summary>
        private void TryFulfill<T>(ICollection<DelayedSubscription<T>> collection, Action<string, EventHandler<T>> action) where T : EventArgs
        {
            // ToArray takes a snapshot of the matches so entries can be removed from the list
            // inside the loop without breaking the enumeration.
            var toFulfill = collection.Where(s => _parametersArrived.Contains(s.Symbol.GetMarket())).ToArray();
            foreach (var subscription in toFulfill)
            {
                // The entry leaves the queue before the attempt, so a DataSubscriptionError on
                // retry faults its task rather than queueing it again.
                collection.Remove(subscription);
                try
                {
                    action(subscription.Symbol, subscription.Action);
                    subscription.CompletionSource.SetResult(true);
                }
                catch (DataSubscriptionError e)
                {
                    subscription.CompletionSource.SetException(e);
                    _logger.Warn("Exception while SubscribeBidAskQuote with present DataParameters: {0}", e);
                }
            }
        }
        /// <summary>
        /// Unsubscribe failures are queued only while the market's parameters have not arrived, so
        /// the returned task stays pending until the market's first parameters event.
        /// </summary>
        public Task UnsubscribePrint(string symbol, EventHandler<MarketPrintEventArgs> handler)
        {
            var completionSource = new TaskCompletionSource<bool>();
            try
            {
                _dataService.UnsubscribeMarketPrint(symbol, handler);
                completionSource.SetResult(true);
            }
            catch(DataSubscriptionError e)
            {
                lock (_subLock)
                {
                    if (_parametersArrived.Contains(symbol.GetMarket()))
                    {
                        completionSource.SetException(e);
                        _logger.Warn("Exception while UnsubscribeMarketPrint with present DataParameters: {0}", e);
                    }
                    else
                    {
                        _logger.Info("Exception while UnsubscribeMarketPrint: {0}", e);
                        _printDelayedUnSubscriptionSymbols.Add(new DelayedSubscription<MarketPrintEventArgs>(symbol, handler, completionSource));
                    }
                }
            }
            return completionSource.Task;            
        }

        public Task SubscribeBidAsk(string symbol, EventHandler<BidAskQuoteEventArgs> handler)
        {
            // On success the returned task is already complete; on DataSubscriptionError the check
            // under _subLock either faults it now or queues it until the first parameters event
            // for the symbol's market.
            var completionSource = new TaskCompletionSource<bool>();
            try
            {
                _dataService.SubscribeBidAskQuote(symbol, handler);
                completionSource.SetResult(true);
            }
            catch(DataSubscriptionError e)
            {
                lock (_subLock)
                {
                    if (_parametersArrived.Contains(symbol.GetMarket()))
                    {
                        completionSource.SetException(e);
                        _logger.Warn("Exception while SubscribeBidAskQuote with present DataParameters: {0}", e);
                    }
                    else
                    {
                        _logger.Info("Exception while SubscribeBidAskQuote without present DataParameters: {0}", e);
                        _bidaskDelayedSubscriptionSymbols.Add(new DelayedSubscription<BidAskQuoteEventArgs>(symbol, handler, completionSource));
                    }
                }
            }
            return completionSource.Task;
        }

        public Task UnsubscribeBidAsk(string symbol, EventHandler<BidAskQuoteEventArgs> handler)
        {
            // Same flow as SubscribeBidAsk, with queued entries replayed through
            // UnsubscribeBidAskQuote.
            var completionSource = new TaskCompletionSource<bool>();
            try
            {
                _dataService.UnsubscribeBidAskQuote(symbol, handler);
                completionSource.SetResult(true);
            }
            catch(DataSubscriptionError e)
            {
                lock (_subLock)
                {
                    if (_parametersArrived.Contains(symbol.GetMarket()))
                    {
                        completionSource.SetException(e);
                        _logger.Warn("Exception while UnsubscribeBidAskQuote with present DataParameters: {0}", e);
                    }
                    else
                    {
                        _logger.Info("Exception while UnsubscribeBidAskQuote: {0}", e);
                        _bidaskDelayedUnSubscriptionSymbols.Add(
                            new DelayedSubscription<BidAskQuoteEventArgs>(symbol, handler, completionSource));
                    }
                }
            }
            return completionSource.Task;
        }
        public Task SubscribePrint(string symbol, EventHandler<MarketPrintEventArgs> handler)
        {
            // Same flow as SubscribeBidAsk for market prints; queued entries are retried in
            // Resubscribe after the bid-ask queues.
            var completionSource = new TaskCompletionSource<bool>();
            try
            {
                _dataService.SubscribeMarketPrint(symbol, handler);
                completionSource.SetResult(true);
            }
            catch(DataSubscriptionError e)
            {
                lock (_subLock)
                {
                    if (_parametersArrived.Contains(symbol.GetMarket()))
                    {
                        completionSource.SetException(e);
                        _logger.Warn("Exception while SubscribeMarketPrint with present DataParameters: {0}", e);
                    }
                    else
                    {
                        _logger.Info("Exception while SubscribeMarketPrint without present DataParameters: {0}", e);
                        _printDelayedSubscriptionSymbols.Add(new DelayedSubscription<MarketPrintEventArgs>(symbol, handler, completionSource));
                    }
                }
            }
            return completionSource.Task;
        }

        /// <summary>
        /// A pending request: the symbol, the caller's handler passed unchanged to the data service
        /// on retry, and the source of the task the caller is waiting on.
        /// </summary>
        private class DelayedSubscription<T>
            where T : EventArgs
        {
            public DelayedSubscription(string symbol, EventHandler<T> action, TaskCompletionSource<bool> completionSource)
            {
                Symbol = symbol;
                Action = action;
                CompletionSource = completionSource;
            }

            public string Symbol { get; }
            public EventHandler<T> Action { get; }
            public TaskCompletionSource<bool> CompletionSource { get; }
        }
    }
}
