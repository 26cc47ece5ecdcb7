using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientApi.Data.Listeners
{
    /// <summary>
    /// Defines the interface for class that wants to listen Time&Sales Quote updates
    /// </summary>
    public interface ITimeSalesQuotesListener
    {
        /// <summary>
        /// Request for current Bid/Ask quote for concrete ticker
        /// </summary>
        /// <param name="bidAskQuote">incoming message</param>
        void HandleBidAskQuote(BidAskQuote bidAskQuote);

        /// <summary>
        /// Update for TradePrint quotes
        /// </summary>
        /// <param name="marketPrint">incoming message</param>
        void HandleMarketPrint(MarketPrint marketPrint);

        /// <summary>
        /// Handle history response
        /// </summary>
        /// <param name="historyResponse">incoming message</param>
        void HandleHistoryResponse(PrintsHistoryResponse historyResponse);
    }
}
