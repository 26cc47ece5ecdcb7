/*
 * Delivers market data tied to one link. LinkInfo holds the current link, and LinkChanged reports
 * when it changes. Each data kind has a Subscribe and Unsubscribe pair that takes the handler:
 * prints, bid/ask quotes, Level 1 quotes, imbalances and Level 2 quotes.
 */
using Jalvivex.ClientApi.Data.Events;
using System;

namespace Jalvivex.ClientTerminal.Framework.Linkage.Data
{
    public interface ILinkDataService
    {
        LinkInfo LinkInfo { get; }
        event EventHandler<LinkChangedEventArgs> LinkChanged;
        void SubscribeMarketPrint(EventHandler<MarketPrintEventArgs> handler);
        void UnsubscribeMarketPrint(EventHandler<MarketPrintEventArgs> handler);
        void SubscribeBidAskQuote(EventHandler<BidAskQuoteEventArgs> handler);
        void UnsubscribeBidAskQuote(EventHandler<BidAskQuoteEventArgs> handler);
        void SubscribeLevel1Quote(EventHandler<Level1QuoteEventArgs> handler);
        void UnsubscribeLevel1Quote(EventHandler<Level1QuoteEventArgs> handler);
        void SubscribeImbalances(EventHandler<ImbalanceUpdateEventArgs> handler);
        void UnsubscribeImbalances(EventHandler<ImbalanceUpdateEventArgs> handler);
        /// <summary>
        /// Level 2 takes two handlers, one for snapshots and one for updates. Unsubscribing passes
        /// the same two handlers.
        /// </summary>
        void SubscribeLevel2Quotes(EventHandler<L2QuoteSnapShotEventArgs> snapshotHandler, EventHandler<L2QuoteUpdateEventArgs> updateHandler);
        void UnsubscribeLevel2Quotes(EventHandler<L2QuoteSnapShotEventArgs> snapshotHandler, 
            EventHandler<L2QuoteUpdateEventArgs> updateHandler);
        /// <summary>
        /// History is requested with a handler for the response, and it has no matching unsubscribe
        /// method.
        /// </summary>
        void RequestHistory(EventHandler<PrintsHistoryResponseEventArgs> handler);
    }
}
