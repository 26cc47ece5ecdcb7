using System;
using Jalvivex.Common.TradeSchedule;

namespace Jalvivex.ClientApi.Data.NewHistory.MktStateFiltering
{
    /// <summary>
    /// Maps event types to dense indexes 0..6; Undefined has no index.
    /// </summary>
    public static class TradeScheduleEventUtil
    {
        private static readonly int count;

        /// <summary>
        /// Counts enum values that have an index, so Count excludes Undefined. Any unmapped enum value
        /// makes GetIndex throw here, failing type initialization.
        /// </summary>
        static TradeScheduleEventUtil()
        {
            var eventTypes = Enum.GetValues(typeof(TradeScheduleEventType));
            count = 0;
            foreach (TradeScheduleEventType eventType in eventTypes)
            {
                if (GetIndex(eventType) == -1) continue;
                count++;
            }
        }

        public static int GetIndex(TradeScheduleEventType eventType)
        {
            switch (eventType)
            {
                case TradeScheduleEventType.PreMarket: return 0;
                case TradeScheduleEventType.MarketClosed: return 1;
                case TradeScheduleEventType.Break: return 2;
                case TradeScheduleEventType.Trading: return 3;
                case TradeScheduleEventType.PostMarket: return 4;
                case TradeScheduleEventType.Clearing: return 5;
                case TradeScheduleEventType.AdditionalTrading: return 6;
                case TradeScheduleEventType.Undefined: return -1;
            }
            throw new InvalidOperationException("Unknown " + typeof(TradeScheduleEventType).Name + " value: " + eventType);
        }

        public static int Count { get { return count; } }
    }
}
