/*
 * Hands out one schedule cache per market, creating it on first request; the lock makes concurrent
 * callers for the same market share one instance, so each market's provider subscription is made
 * once.
 */
using Jalvivex.Common.Time;
using System.Collections.Generic;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientApi.Data.MarketSchedule.Cache
{
	public class MarketScheduleCacheManager : IMarketScheduleCacheManager
	{
		private readonly IMarketScheduleProvider provider;
		private readonly MarketTimeService marketTimeService;

		private readonly object cacheSync = new object();
		private readonly Dictionary<MajorMarkets, MarketScheduleCache> cache = new Dictionary<MajorMarkets, MarketScheduleCache>();

		public MarketScheduleCacheManager(IMarketScheduleProvider provider, MarketTimeService marketTimeService)
		{
			this.provider = provider;
			this.marketTimeService = marketTimeService;
		}

		public MarketScheduleCache GetCache(MajorMarkets market)
		{
			lock (cacheSync)
			{
				MarketScheduleCache scheduleCache;
				if (cache.TryGetValue(market, out scheduleCache))
				{
					return scheduleCache;
				}

				// Built inside the lock, so the cache constructor, which subscribes to the
				// provider, runs while other GetCache callers wait.
				var result = new MarketScheduleCache(provider, market, marketTimeService);
				cache.Add(market, result);
				return result;
			}
		}
	}
}
