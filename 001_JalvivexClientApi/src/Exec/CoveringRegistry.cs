/*
 * Tracks which tickers, each taken within a segment, are blocked for covering, and which covering
 * order belongs to which ticker, so a block can be lifted either by ticker or by order id. One
 * lock guards both collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvivex.ClientApi.Exec
{
    public class CoveringRegistry : ICoveringRegistry
    {
        private readonly object sync = new object();
        private readonly HashSet<TickerInSegment> blocked = new HashSet<TickerInSegment>();
        private readonly Dictionary<string, TickerInSegment> tickersByOrder = new Dictionary<string, TickerInSegment>();

        /// <summary>
        /// Returns the tickers this call blocked, leaving out those already blocked.
        /// </summary>
        public TickerInSegment[] Block(params TickerInSegment[] tickersNeedToBeCovered)
        {
            lock (sync)
            {
                // ToArray runs inside the lock because Where is lazy and blocked.Add must run
                // there; a ticker given twice in one call is returned once, since its second Add
                // gives false.
                return tickersNeedToBeCovered.Where(blocked.Add).ToArray();
            }
        }

        public void Unblock(TickerInSegment ticker)
        {
            lock (sync)
            {
                blocked.Remove(ticker);
            }
        }

        public bool IsBlocked(string ticker, Guid segmentId)
        {
            lock (sync)
            {
                return blocked.Contains(new TickerInSegment(ticker, segmentId));
            }
        }

        public void RegisterOrder(string ticker, Guid segmentId, string coveringOrderId, string traderId)
        {
            lock (sync)
            {
                tickersByOrder[coveringOrderId] = new TickerInSegment(ticker, segmentId);
            }
        }

        public bool TryUnblockByOrder(string coveringOrderId)
        {
            lock (sync)
            {
                // An unknown order id gives false; a known one is forgotten, so asking again with
                // it gives false.
                if (!tickersByOrder.Remove(coveringOrderId, out var ticker))
                {
                    return false;
                }
                blocked.Remove(ticker);
                return true;
            }
        }
    }
}
