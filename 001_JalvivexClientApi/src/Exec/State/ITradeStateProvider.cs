/*
 * Queries the orders, positions and executions held for traders, keyed by trader id and narrowed
 * by ticker or symbol, market, segment id or position side. Find methods return one item and Get
 * methods return sequences. For one ticker in a segment, active orders can also be fetched as the
 * first placed or the last placed.
 */
using System.Collections.Generic;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientApi.Exec.State
{
    public interface ITradeStateProvider
    {
        IReadonlyOrder FindOrder(string traderId, string orderId);
        IReadonlyPosition FindPosition(string traderId, string symbol, System.Guid segmentId);
        IEnumerable<IReadonlyPosition> GetAllPositions(string traderId, PositionSide side);
        IEnumerable<IReadonlyPosition> GetAllPositions(string traderId, MajorMarkets market, System.Guid segmentId);
        /// <summary>
        /// Takes the same arguments as the market and segment GetAllPositions overload but leaves
        /// out flat positions.
        /// </summary>
        IEnumerable<IReadonlyPosition> GetNonflatPositions(string traderId, MajorMarkets market,
            System.Guid segmentId);
        IEnumerable<IReadonlyExecution> GetAllExecutions(string traderId, MajorMarkets market,
            System.Guid segmentId);
        IEnumerable<IReadonlyOrder> GetAllOrders(string traderId, string ticker, System.Guid segmentId);
        IEnumerable<IReadonlyOrder> GetAllOrders(string traderId);
        IEnumerable<IReadonlyOrder> GetActiveOrders(string traderId, string ticker, System.Guid segmentId);
        IEnumerable<IReadonlyOrder> GetActiveOrders(string traderId, MajorMarkets market, System.Guid segmentId);

        IReadonlyOrder FindFirstPlacedActiveOrder(string traderId, string ticker, System.Guid segmentId);
        IReadonlyOrder FindLastPlacedActiveOrder(string traderId, string ticker, System.Guid segmentId);
    }
}
