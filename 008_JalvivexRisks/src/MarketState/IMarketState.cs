/*
 * State of one market: aggregated positions keyed by native account and symbol, per-symbol borrow
 * and GetLowAdvState flags, trading session state, availability and autoflat switches, and
 * destinations, with an event for changes.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;
using Jalvivex.Common.TradeSchedule;

namespace Jalvivex.Risks.MarketState
{
    public interface IMarketState
    {
        void Clear();
        TotalPositionOnMarket GetPosition(string symbol, string nativeAccountId);
        IDictionary<NativeAccountIdAndSymbol, long> Positions { get; }
        void SetPosition(TotalPositionOnMarket position);
        BorrowState GetBorrowState(string symbol);
        bool GetLowAdvState(string symbol);
        MarketTradingSessionState GetMarketState();

        bool IsAvailable { get; set; }
        bool IsAutoflatEnabled { get; set; }
        void SetMarketState(MarketTradingSessionState marketTradingSessionState);

        string[] DestinationList { get; set; }
        /// <summary>
        /// Used by CommonCoverMessagesBuilder as the destination of covering orders.
        /// </summary>
        string AutoFlatDestination { get; set; }

        MajorMarkets Market { get; }

        event EventHandler MarketStateChanged;
    }
}
