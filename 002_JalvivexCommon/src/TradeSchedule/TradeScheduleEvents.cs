/*
 * Holds one market and a read-only, non-empty copy of that market's schedule events.
 */
using Jalvivex.Config.Enums;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Jalvivex.Common.TradeSchedule
{
    public class TradeScheduleEvents
    {
        private readonly MajorMarkets market;

        private readonly ReadOnlyCollection<TradeScheduleEvent> events;

        public TradeScheduleEvents(System.Collections.Generic.IEnumerable<TradeScheduleEvent> events, MajorMarkets market)
        {
            this.market = market;
            // ToArray copies the input, so later changes to the source sequence don't reach
            // Events. An empty sequence is copied first and then rejected by the check below.
            this.events = new ReadOnlyCollection<TradeScheduleEvent>(events.ToArray());
            if (this.events.Count <= 0)
            {
                throw new InvalidOperationException("Schedule segment should have events");
            }
        }

        public MajorMarkets Market
        {
            get { return this.market; }
        }

        public ReadOnlyCollection<TradeScheduleEvent> Events
        {
            get
            {
                return this.events;
            }
        }
    }
}
