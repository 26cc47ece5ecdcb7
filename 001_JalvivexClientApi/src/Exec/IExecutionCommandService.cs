/*
 * Issues commands for a trader: cancel all orders or one order, cover all, short or long
 * positions, cover one ticker in a segment, and force-cancel an order. The cover-all calls return
 * tickers mapped to reject reasons. It also inherits getting and setting the default destination
 * for each market.
 */
using System.Collections.Generic;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientApi.Exec
{
    public interface IExecutionCommandService : IDefaultDestinationProvider
    {
        void CancelAll(string traderId);
        void CancelOrderById(string traderId, string id);

        Dictionary<TickerInSegment, RejectReasons> CoverAll(string traderId);
        Dictionary<TickerInSegment, RejectReasons> CoverAllShort(string traderId);
        Dictionary<TickerInSegment, RejectReasons> CoverAllLong(string traderId);

        RejectReasons? CoverPositionForTicker(string traderId, System.Guid segmentId, string ticker);
        
        void ForceCancelOrder(string traderId, string orderId, string symbol, System.Guid segmentId);
    }
}
