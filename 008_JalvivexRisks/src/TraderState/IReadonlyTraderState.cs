/*
 * Read-only view of one trader's state, keyed by segment, market and login, combining buying power
 * parts and segment and market relations with orders, executions, positions, risk status and
 * aggregates. Query methods compute remaining quantities, position counts and buying power figures
 * for given orders. Events report order activation and deactivation, risk status changes, position
 * updates and resets.
 */
namespace Jalvivex.Risks.TraderState
{
    using System;
    using System.Collections.Generic;
    using Jalvivex.Common.Domain;
    using Jalvivex.Common.Transport.Tcp.Messages.Data;
    using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
    using Jalvivex.Risks.BuyingPower;

    public interface IReadonlyTraderState : IBuyingPowerParts, ISegmentRelated, IMarketRelated
    {
        string TraderName { get; }
        int UserId { get; }

        IEnumerable<IReadonlyExecution> Executions { get; }
        SegmentMarketAndLogin SegmentMarketAndLogin { get; }
        Currencies Currency { get; }
        ITradingParameters TradingParameters { get; }
        TraderRiskStatus RiskStatus { get; }
        MarketAndLogin MarketAndLogin { get; }

        long GetOrdersQtyLeftToBuy(IReadonlyOrder res);

        long GetOrdersQtyLeftToSell(IReadonlyOrder res);
       
        /// <summary>
        /// includeOrders is optional and is false when the caller omits it.
        /// </summary>
        int GetOpenPositionsCount(bool includeOrders = false);

        bool IsClosingOrder(IReadonlyOrder order);

        bool IsRevertingOrder(IReadonlyOrder order);

        IReadonlyOrder FindOrder(string id);
        PositionSide GetUserPositionSide();

        double GetMarketOnCloseBPUsed();

        /// <summary>
        /// Takes a mutable Order, unlike the other order queries, which take IReadonlyOrder.
        /// </summary>
        double NewOrderBuyingPower(Order order);

        bool HasUsages(string symbol);

        IOverallProvider Overalls { get; }

        double GetUsedBuyingPower();

        event EventHandler<IReadonlyOrder> OrderActivated;

        event EventHandler<IReadonlyOrder> OrderDeactivated;

        /// <summary>
        /// Uses Action rather than EventHandler, so handlers get only the state, with no sender or
        /// event args.
        /// </summary>
        event Action<IReadonlyTraderState> RiskStatusChanged;

        event EventHandler<PositionUnrealizedUpdatedEventArgs> PositionUpdated;

        event EventHandler ResetOccurred;
    }
}
