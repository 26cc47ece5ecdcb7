/*
 * Keeps, per ticker, every RegisteringMemoryOhlcvDataCache that registered itself, so caches can
 * be cleared for one ticker or for all. Each ticker's list is locked on itself while it is
 * changed, and copied under that lock before it is iterated. Clearing therefore never enumerates a
 * list that Register is adding to. No code here removes a cache from the registry.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using NLog;

namespace Jalvivex.Common.Data.History.Ohlcv
{
    public static class MemoryOhlcvDataCacheRegistry
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private static readonly ConcurrentDictionary<string, List<RegisteringMemoryOhlcvDataCache>> registry =
            new ConcurrentDictionary<string, List<RegisteringMemoryOhlcvDataCache>>();

        public static void Register(string ticker, RegisteringMemoryOhlcvDataCache cache)
        {
            // The add factory builds a new list without a lock, while the update path locks the
            // existing list before appending.
            registry.AddOrUpdate(ticker, t => new List<RegisteringMemoryOhlcvDataCache> { cache }, (t, l) =>
                {
                    lock (l)
                        l.Add(cache);
                    return l;
                });
        }

        private static List<RegisteringMemoryOhlcvDataCache> Get(string ticker)
        {
            List<RegisteringMemoryOhlcvDataCache> caches;
            if (!registry.TryGetValue(ticker, out caches))
                return new List<RegisteringMemoryOhlcvDataCache>();
            lock (caches)
                return new List<RegisteringMemoryOhlcvDataCache>(caches);
        }

        public static bool ClearCaches(string ticker)
        {
            logger.Info("Purging charts [MEM] cache for {0}", ticker);
            // Uses | instead of || so that every cache's Clear runs. The result is true if any
            // Clear returned true, and false for an unknown ticker.
            return Get(ticker)
                .Aggregate(false, (current, cache) => current | cache.Clear());
        }

        public static void ClearCaches()
        {
            // Iterates a snapshot of each ticker's list taken under its lock.
            foreach (string ticker in registry.Keys)
                foreach (RegisteringMemoryOhlcvDataCache cache in Get(ticker))
                    cache.Clear();
            logger.Info("Charts [MEM] cache has been purged for all tickers");
        }
    }
}
