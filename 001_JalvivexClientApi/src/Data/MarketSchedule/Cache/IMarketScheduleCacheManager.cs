/*
 * Returns the market schedule cache for a given major market.
 */
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientApi.Data.MarketSchedule.Cache
{
    public interface IMarketScheduleCacheManager
    {
        MarketScheduleCache GetCache(MajorMarkets market);
    }
}
