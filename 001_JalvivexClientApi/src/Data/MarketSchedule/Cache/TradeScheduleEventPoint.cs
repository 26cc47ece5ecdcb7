/*
 * Read-only value that adapts a trade schedule event to the generic X/Y point interface, exposing
 * its time as X and its type as Y so interval collections can order and look up points by time.
 */
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.TradeSchedule;
using System;

namespace Jalvivex.ClientApi.Data.MarketSchedule.Cache
{
    internal struct TradeScheduleEventPoint : IXyDataPoint<DateTime, TradeScheduleEventType>
    {
        private readonly TradeScheduleEventType type;
        private readonly DateTime time;

        public TradeScheduleEventPoint(TradeScheduleEventType type, DateTime time)
        {
            this.type = type;
            this.time = time;
        }

        public TradeScheduleEventPoint(TradeScheduleEvent evt)
        {
            this.type = evt.Type;
            this.time = evt.Time;
        }

        public TradeScheduleEventType Type => type;
        public DateTime Time => time;

        public DateTime X => Time;
        public TradeScheduleEventType Y => Type;
    }
}
