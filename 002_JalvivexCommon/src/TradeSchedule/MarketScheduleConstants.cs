/*
 * Holds the US main session's opening and closing times as times of day.
 */
using System;

namespace Jalvivex.Common.TradeSchedule
{
    public class MarketScheduleConstants
    {
        public static TimeSpan UsMarketMainSessionOpenTime = new TimeSpan(9, 30, 0);

        public static TimeSpan UsMarketMainSessionCloseTime = new TimeSpan(16, 0, 0);
    }
}
