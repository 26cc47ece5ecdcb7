/*
 * Pairs one market with its trade schedule events; both are set once in the constructor and
 * exposed read-only, and the sequence is stored by reference and never enumerated here.
 */
using System.Collections.Generic;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientApi.Data.MarketSchedule
{
    public class MarketScheduleContainer
    {
        public MarketScheduleContainer(MajorMarkets market, IEnumerable<TradeScheduleEvent> traderScheduleEvents)
        {
            Market = market;
            TradeScheduleEvents = traderScheduleEvents;
        }

        public MajorMarkets Market { get; }

        public IEnumerable<TradeScheduleEvent> TradeScheduleEvents { get; }
    }
}
