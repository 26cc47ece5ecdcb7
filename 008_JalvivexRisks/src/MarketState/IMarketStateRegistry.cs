/*
 * Declares a registry of per-market state: entries are reached either by market enum or by ticker
 * string, and setters change availability, session state and the autoflat flag per market, with
 * readers for session state by symbol and availability by market.
 */
namespace Jalvivex.Risks.MarketState
{
    using System.Collections.Generic;
    using Jalvivex.Common.TradeSchedule;
    using Jalvivex.Config.Enums;

    public interface IMarketStateRegistry
    {
        IMarketState this[MajorMarkets market] { get; }

        IMarketState this[string ticker] { get; }

        void SetAvailability(MajorMarkets market, bool isAvailable);

        void SetMarketState(MarketTradingSessionState marketTradingSessionState, MajorMarkets market);

        Dictionary<MajorMarkets, string[]> GetDestinationsForAllMarkets();

        void SetAutoflatState(bool autoflatstate, MajorMarkets market);

        MarketTradingSessionState GetMarketState(string symbol);

        bool IsAvailable(MajorMarkets market);
    }
}
