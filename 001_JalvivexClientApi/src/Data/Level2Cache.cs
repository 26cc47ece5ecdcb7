/*
 * Caches Level2 order books per ticker and per exchange feed. Enable opens a ticker, and only
 * enabled tickers store snapshots. Incoming snapshots replace a feed's book, and later update
 * messages are applied to it in place by Level2Data. Readers receive copies produced by
 * Level2Data.GetSnapshot, or null when nothing matches.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils.Collections;

namespace Jalvivex.ClientApi.Data
{
    // ReSharper disable once InconsistentNaming
    public class Level2Cache : ILevel2Provider
    {
        /// <summary>
        /// TryAdd leaves an already enabled ticker's cached feeds untouched.
        /// </summary>
        public void Enable(string ticker)
        {
            level2Cache.TryAdd(ticker, new ConcurrentDictionary<Exchange, Level2Data>());
        }

        /// <summary>
        /// Drops every feed's book for the ticker; its snapshots and updates are then ignored until
        /// Enable is called again.
        /// </summary>
        public void Disable(string ticker)
        {
            ConcurrentDictionary<Exchange, Level2Data> removedValue;
            level2Cache.TryRemove(ticker, out removedValue);
        }

        /// <summary>
        /// Returns one copy per cached feed, an empty list for an enabled ticker with no snapshot
        /// yet, and null for an empty or disabled ticker.
        /// </summary>
        public List<L2QuoteSnapShot> GetLevel2QuoteSnapshotList(string ticker)
        {
            if (string.IsNullOrEmpty(ticker)) return null;
            ConcurrentDictionary<Exchange, Level2Data> cachedValue;
            if (level2Cache.TryGetValue(ticker, out cachedValue))
            {
                return cachedValue.Values.Select(x => x.GetSnapshot()).ToList();
            }
            return null;
        }

        public L2QuoteSnapShot GetLevel2QuoteSnapshot(string ticker, Exchange feed)
        {
            // Exchange.None is never looked up, so it always yields null.
            if (string.IsNullOrEmpty(ticker) || feed == Exchange.None) return null;
            ConcurrentDictionary<Exchange, Level2Data> cachedValue;
            if (level2Cache.TryGetValue(ticker, out cachedValue))
            {
                Level2Data cachedTickerInfo;
                if (cachedValue.TryGetValue(feed, out cachedTickerInfo))
                {
                    return cachedTickerInfo.GetSnapshot();
                }
            }
            return null;
        }

        public void HandleL2QuoteSnapShot(L2QuoteSnapShot l2QuoteSnapShot)
        {
            // A snapshot replaces the feed's whole Level2Data, discarding earlier updates; a null
            // Quote is skipped because the Level2Data constructor enumerates it.
            if (l2QuoteSnapShot.Quote == null) return;
            ConcurrentDictionary<Exchange, Level2Data> cachedValue;
            if (level2Cache.TryGetValue(l2QuoteSnapShot.Symbol, out cachedValue))
            {
                cachedValue[l2QuoteSnapShot.Feed] = new Level2Data(l2QuoteSnapShot);
            }
        }

        /// <summary>
        /// Updates apply only after a snapshot for this ticker and feed has been stored; otherwise
        /// they are dropped without notice.
        /// </summary>
        public void HandleL2QuoteUpdateCache(L2QuoteUpdateCache message)
        {
            ConcurrentDictionary<Exchange, Level2Data> cachedValue;
            if (!level2Cache.TryGetValue(message.Symbol, out cachedValue)) return;
            Level2Data cachedTickerInfo;
            if (!cachedValue.TryGetValue(message.Feed, out cachedTickerInfo)) return;
            cachedTickerInfo.UpdateSnapshot(message);
        }

        #region Private Members
        
        /// <summary>
        /// Ticker to per-feed book; the inner map exists only between Enable and Disable.
        /// </summary>
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<Exchange, Level2Data>> level2Cache =
            new ConcurrentDictionary<string, ConcurrentDictionary<Exchange, Level2Data>>();
        #endregion
    }
}
