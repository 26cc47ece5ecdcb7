/*
 * Combines read-only trader state, buying power parts, segment and market links and disposal. It
 * takes in executions, positions, order status updates and risk status changes. It also answers
 * buying power for an order, the open order count and unrealized values per symbol, and
 * PositionChanged passes a read-only position.
 */
using System;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Risks;
using Jalvivex.Risks.BuyingPower;
using Jalvivex.Risks.TraderState;

namespace Jalvivex.ClientApi.Exec.State
{
    public interface IClientTraderState : ISegmentTraderState, IReadonlyTraderState, IBuyingPowerParts, ISegmentRelated, IMarketRelated, IDisposable
    {
        double CalculateBuyingPower(Order order);
        void AddExecution(Execution execution);
        int GetOpenOrdersCount();
        void AddOrUpdatePosition(Position position);
        PositionUnrealized GetPositionUnrealizedValues(string symbol);
        void UpdateRiskStatus(TraderRiskStatus newStatus);
        event Action<IReadonlyPosition> PositionChanged;
        IReadonlyOrder HandleOrderStatusUpdate(OrderStatusUpdate message);
    }
}
