/*
 * Reads the client's trading state and raises events for position, order, execution and unrealized
 * position changes. Positions, orders and executions come back as collections of read-only items,
 * and unrealized values are looked up by trader, segment and ticker.
 */
using System.Collections.Generic;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.Risks.TraderState;

namespace Jalvivex.ClientApi.Exec
{
    public interface IExecutionQueryService
    {
        event System.EventHandler<PositionChangedEventArgs> PositionChanged;
        event System.EventHandler<OrderUpdatedEventArgs> OrderUpdated;
        event System.EventHandler<OrderExecutionArrivedEventArgs> OrderExecutionArrived;
        event System.EventHandler<PositionUnrealizedChangedEventArgs> PositionUnrealizedChanged;

        ICollection<IReadonlyPosition> GetPositions();
        PositionUnrealized FindPositionUnrealized(string traderId, System.Guid segmentId, string ticker);

        ICollection<IReadonlyOrder> GetOrders();
        ICollection<IReadonlyExecution> GetExecutions();
    }
}
