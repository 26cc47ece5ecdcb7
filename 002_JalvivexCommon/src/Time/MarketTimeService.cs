using System;
using Jalvivex.Common.MarketDateTime;
using Jalvivex.Config.Enums;

namespace Jalvivex.Common.Time
{
    /// <summary>
    /// Current local time of a market, taken from the (server-corrected) time service.
    /// </summary>
    public class MarketTimeService
    {
        private readonly ITimeService timeService;

        public MarketTimeService(ITimeService timeService)
        {
            this.timeService = timeService;
        }

        /// <summary>
        /// Throws NotImplementedException for a market with no known time zone.
        /// </summary>
        public DateTime GetLocalTime(MajorMarkets market)
        {
            return MarketTimeZones.ConvertUtcToLocalMarketTime(timeService.GetUtcTime(), market);
        }

        /// <summary>
        /// Null for a market with no known time zone.
        /// </summary>
        public DateTime? FindLocalTime(MajorMarkets market)
        {
            return MarketTimeZones.TryConvertUtcToLocalMarketTime(timeService.GetUtcTime(), market);
        }
    }
}
