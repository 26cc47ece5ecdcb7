using System;
using Jalvivex.ClientApi.Data.Events;

namespace Jalvivex.ClientApi.Data
{
    /// <summary>
    /// Per-ticker market data subscriptions. Each unsubscribe call takes the same handler instances
    /// that were passed to subscribe.
    /// </summary>
    public interface IDataService
    {
        /// <summary>
        /// Subscribe for market prints
        /// </summary>
        void SubscribeMarketPrint(string ticker, EventHandler<MarketPrintEventArgs> handler);

        /// <summary>
        /// Unsubscribe for market prints
        /// </summary>
        void UnsubscribeMarketPrint(string ticker, EventHandler<MarketPrintEventArgs> handler);

        /// <summary>
        /// Subscribe for bid/ask quotes
        /// </summary>
        void SubscribeBidAskQuote(string ticker, EventHandler<BidAskQuoteEventArgs> handler);

        /// <summary>
        /// Unsubscribe for bid/ask quotes
        /// </summary>
        void UnsubscribeBidAskQuote(string ticker, EventHandler<BidAskQuoteEventArgs> handler);

        /// <summary>
        /// Subscribe for Level2/Book quotes
        /// </summary>
        void SubscribeLevel2Quotes(string ticker,  //CSOFF:
            EventHandler<L2QuoteSnapShotEventArgs> snapshotHandler,
            EventHandler<L2QuoteUpdateEventArgs> updateHandler);  //CSON:

        /// <summary>
        /// Delivers the cached Level2 snapshot to the handler without opening a new subscription.
        /// </summary>
        void GetLevel2QuotesFromCache(string ticker, EventHandler<L2QuoteSnapShotEventArgs> snapshotHandler);

        /// <summary>
        /// Unsubscribe for Level2/Book quotes
        /// </summary>
        void UnsubscribeLevel2Quotes(string ticker,  //CSOFF:
            EventHandler<L2QuoteSnapShotEventArgs> snapshotHandler,
            EventHandler<L2QuoteUpdateEventArgs> updateHandler);  //CSON:

        /// <summary>
        /// request the history of sales prints
        /// </summary>
        void RequestHistory(string ticker, EventHandler<PrintsHistoryResponseEventArgs> handler);

        /// <summary>
        /// Level1 quotes come in three forms: a live subscription, a cached read, and a forced
        /// refresh of the current value.
        /// </summary>
        void SubscribeLevel1Quote(string ticker, EventHandler<Level1QuoteEventArgs> handler);

        /// <summary>
        /// Reads the cached Level1 quote for the ticker without subscribing.
        /// </summary>
        void GetLevel1QuoteFromCache(string ticker, EventHandler<Level1QuoteEventArgs> handler);

        void UnsubscribeLevel1Quote(string ticker, EventHandler<Level1QuoteEventArgs> handler);

        /// <summary>
        /// Asks for a fresh Level1 quote to be pushed to the current subscribers.
        /// </summary>
        void ForceUpdateLevel1Quote(string ticker);

        /// <summary>
        /// Imbalance updates for the ticker are delivered through the handler.
        /// </summary>
        void SubscribeImbalances(string ticker, EventHandler<ImbalanceUpdateEventArgs> handler);

        void UnsubscribeImbalances(string ticker, EventHandler<ImbalanceUpdateEventArgs> handler);

        /// <summary>
        /// Fires when subscription fails
        /// </summary>
        event Action<SubscriptionErrorEventArgs> SubscriptionError;
    }
}
