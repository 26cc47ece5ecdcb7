/*
 * Tracks ticker-segment pairs blocked for covering; RegisterOrder links a covering order id that
 * TryUnblockByOrder later takes.
 */
using System;

namespace Jalvivex.ClientApi.Exec
{
    public interface ICoveringRegistry
    {
        TickerInSegment[] Block(params TickerInSegment[] tickersNeedToBeCovered);
        void Unblock(TickerInSegment ticker);
        bool IsBlocked(string ticker, Guid segmentId);
        void RegisterOrder(string ticker, Guid segmentId, string coveringOrderId, string traderId);
        bool TryUnblockByOrder(string coveringOrderId);
    }
}
