using System;
using System.Threading;
using Jalvivex.Common.MarketDateTime;
using Jalvivex.Config.Enums;

namespace Jalvivex.Common.Time
{
    /// <summary>
    /// Time service that corrects the local clock by its offset from the server clock. Subclasses
    /// feed the offset through UpdateDiff or by setting TimeDiff themselves.
    /// </summary>
    public class SimpleTimeService : ITimeService
    {
        /// <summary>
        /// Local UTC clock minus server UTC clock, in ticks; long.MaxValue while no sample is known.
        /// Read and written with Interlocked, since it may change on any thread.
        /// </summary>
        protected long TimeDiff = long.MaxValue;

        public void UpdateDiff(DateTime serverTime)
        {
            Interlocked.Exchange(ref TimeDiff, DateTime.UtcNow.Ticks - serverTime.Ticks);
        }

        public DateTime GetTimeFromLocalTime(DateTime localTime)
        {
            var diff = Interlocked.Read(ref TimeDiff);
            // Without a sample the local clock is the best there is.
            return diff == long.MaxValue ? localTime : localTime.AddTicks(-diff);
        }

        public DateTime GetUtcTime()
        {
            return GetTimeFromLocalTime(DateTime.UtcNow);
        }

        public DateTime GetTimeInLocalTimeZone()
        {
            return GetUtcTime().ToLocalTime();
        }

        public DateTime GetTime(MajorMarkets market)
        {
            return MarketTimeZones.ConvertUtcToLocalMarketTime(GetUtcTime(), market);
        }

        public DateTime GetTime(ExchangeTime timeType)
        {
            return MarketTimeZones.ConvertUtcToExchangeTime(GetUtcTime(), timeType);
        }
    }
}
