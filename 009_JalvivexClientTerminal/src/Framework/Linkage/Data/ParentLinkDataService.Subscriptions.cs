using System;
using Jalvivex.ClientApi.Data.Events;

namespace Jalvivex.ClientTerminal.Framework.Linkage.Data
{
    /// <summary>
    /// The public subscriptions of ParentLinkDataService and the moves of all of them from one ticker to another.
    /// </summary>
    public partial class ParentLinkDataService
    {
        public void SubscribeMarketPrint(EventHandler<MarketPrintEventArgs> handler)
        {
            AddSubscription(marketPrintSource, handler, dataService.SubscribeMarketPrint);
        }

        public void UnsubscribeMarketPrint(EventHandler<MarketPrintEventArgs> handler)
        {
            RemoveSubscription(marketPrintSource, handler, dataService.UnsubscribeMarketPrint);
        }

        public void SubscribeBidAskQuote(EventHandler<BidAskQuoteEventArgs> handler)
        {
            AddSubscription(bidAskQuoteSource, handler, dataService.SubscribeBidAskQuote);
        }

        public void UnsubscribeBidAskQuote(EventHandler<BidAskQuoteEventArgs> handler)
        {
            RemoveSubscription(bidAskQuoteSource, handler, dataService.UnsubscribeBidAskQuote);
        }

        public void SubscribeLevel1Quote(EventHandler<Level1QuoteEventArgs> handler)
        {
            // Level 1 and level 2 subscriptions also pass a cache reader so cached quotes reach
            // the handler; prints, bid/ask quotes and imbalances have none.
            AddSubscription(level1QuoteSource, handler, dataService.SubscribeLevel1Quote, GetLevel1QuoteFromCache);
        }

        public void UnsubscribeLevel1Quote(EventHandler<Level1QuoteEventArgs> handler)
        {
            RemoveSubscription(level1QuoteSource, handler, dataService.UnsubscribeLevel1Quote);
        }

        public void SubscribeImbalances(EventHandler<ImbalanceUpdateEventArgs> handler)
        {
            AddSubscription(imbalanceSource, handler, dataService.SubscribeImbalances);
        }

        public void UnsubscribeImbalances(EventHandler<ImbalanceUpdateEventArgs> handler)
        {
            RemoveSubscription(imbalanceSource, handler, dataService.UnsubscribeImbalances);
        }

        public void SubscribeLevel2Quotes(EventHandler<L2QuoteSnapShotEventArgs> snapshotHandler, EventHandler<L2QuoteUpdateEventArgs> updateHandler)
        {
            // Snapshot and update handlers travel as one pair, here and on removal.
            AddSubscription(l2QuoteSnapShotSource, l2QuoteUpdateSource, snapshotHandler, updateHandler, dataService.SubscribeLevel2Quotes, GetLevel2QuotesFromCache);
        }

        public void UnsubscribeLevel2Quotes(EventHandler<L2QuoteSnapShotEventArgs> snapshotHandler, EventHandler<L2QuoteUpdateEventArgs> updateHandler)
        {
            RemoveSubscription(l2QuoteSnapShotSource, l2QuoteUpdateSource, snapshotHandler, updateHandler, dataService.UnsubscribeLevel2Quotes);
        }

        /// <summary>
        /// Subscribes every source that has handlers to the ticker of linkInfo, quotes with their cached values; a pending history request is sent again for it.
        /// </summary>
        private void SubscribeTickerIfValid()
        {
            // Nothing is sent to the data service while the link is invalid.
            if (!LinkInfoIsValid)
                return;

            SubscribeEventSource(level1QuoteSource, dataService.SubscribeLevel1Quote, GetLevel1QuoteFromCache);
            SubscribeEventSource(bidAskQuoteSource, dataService.SubscribeBidAskQuote);
            SubscribeEventSource(marketPrintSource, dataService.SubscribeMarketPrint);
            SubscribeEventSource(imbalanceSource, dataService.SubscribeImbalances);
            SubscribeEventSource(l2QuoteSnapShotSource, l2QuoteUpdateSource, dataService.SubscribeLevel2Quotes, GetLevel2QuotesFromCache);
            // Only a history request still awaited by handlers is sent again, now for the new
            // ticker. Unsubscribing leaves history alone.
            if (historyResponseSource.HasHandlers)
                dataService.RequestHistory(linkInfo.Ticker, OnPrintsHistoryResponse);
        }

        /// <summary>
        /// Unsubscribes every source that has handlers from the ticker of linkInfo.
        /// </summary>
        private void UnsubscribeTickerIfRequired()
        {
            // Mirrors SubscribeTickerIfValid for the same sources; no history request is cancelled
            // here.
            if (!LinkInfoIsValid)
                return;

            UnsubscribeEventSource(level1QuoteSource, dataService.UnsubscribeLevel1Quote);
            UnsubscribeEventSource(bidAskQuoteSource, dataService.UnsubscribeBidAskQuote);
            UnsubscribeEventSource(marketPrintSource, dataService.UnsubscribeMarketPrint);
            UnsubscribeEventSource(imbalanceSource, dataService.UnsubscribeImbalances);
            UnsubscribeEventSource(l2QuoteSnapShotSource, l2QuoteUpdateSource, dataService.UnsubscribeLevel2Quotes);
        }
    }
}
