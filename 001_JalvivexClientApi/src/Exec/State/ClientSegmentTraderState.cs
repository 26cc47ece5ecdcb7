/*
 * Client-side state of one trader in one segment. On top of the shared base state it adds a
 * locally held risk status, an execution list, and position and order updates fed in from outside.
 * The risk status starts from the IsBlocked flag and afterwards changes only through
 * UpdateRiskStatus, which UpdateTradingParameters also calls when the blocked flag is set or
 * cleared. Positions are created or refreshed by AddOrUpdatePosition and reported through
 * PositionChanged. Order status messages go through HandleOrderStatusUpdate, which returns the
 * updated order or null.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Utils.Extensions;
using Jalvivex.Risks;
using Jalvivex.Risks.BuyingPower;
using Jalvivex.Risks.Fees;
using Jalvivex.Risks.TraderState;

using JetBrains.Annotations;
using NLog;

namespace Jalvivex.ClientApi.Exec.State
{
    public class ClientSegmentTraderState : SegmentTraderState<ClientPosition>, IClientTraderState
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private TraderRiskStatus _riskStatus;

        /// <summary>
        /// Not readonly because Reset swaps in a fresh bag. ConcurrentBag accepts adds from several
        /// threads but keeps no insertion order.
        /// </summary>
        private ConcurrentBag<Execution> _internalExecutions = new ConcurrentBag<Execution>();
        
        public ClientSegmentTraderState(
            SegmentMarketAndLogin segmentMarketAndLogin,
            IPositionResults positionResults,
            IBuyingPowerCalculator calculator,
            IBrokerCommissionCalculator brokerCommissionCalculator,
            ILevel1Provider level1Provider,
            ITradingParameters traderParameters)
            : base(
                segmentMarketAndLogin,
                positionResults,
                calculator,
                brokerCommissionCalculator,
                level1Provider,
                traderParameters,
                0)
        {
            // A blocked trader starts OutOfLimits and anyone else WithinRiskLimits; CloseOnly is
            // never an initial status.
            _riskStatus =  traderParameters.IsBlocked
                    ? TraderRiskStatus.OutOfLimits
                    : TraderRiskStatus.WithinRiskLimits;
        }

        public override TraderRiskStatus RiskStatus => _riskStatus;

        /// <summary>
        /// Setting the same status is a no-op, so repeats produce no log line and no notification.
        /// The field is assigned before RaiseRiskStatusChanged, so listeners that read RiskStatus
        /// see the new value.
        /// </summary>
        public void UpdateRiskStatus(TraderRiskStatus newStatus)
        {
            if (_riskStatus == newStatus)
            {
                return;
            }

            logger.Info("Risk status in STS [{0}] has changed from {1} to {2} (OverallRealized={3};OverallUnrealized={4};OverallFees={5}). Positions are: [{6}]",
                SegmentMarketAndLogin,
                _riskStatus, newStatus,
                OverallCalculator.Realized, OverallCalculator.Unrealized, OverallCalculator.Fees,
                Positions.SafeSurroundAndJoin(", ", "[", "]"));

            _riskStatus = newStatus;
            RaiseRiskStatusChanged();
        }

        public void AddExecution(Execution execution)
        {
            _internalExecutions.Add(execution);
        }

        /// <summary>
        /// Each read copies the bag into a new list, so callers get a snapshot that later
        /// AddExecution calls do not change, and its order is not the order of addition.
        /// </summary>
        public override IEnumerable<IReadonlyExecution> Executions => _internalExecutions.ToList();

        public void AddOrUpdatePosition(Position position)
        {
            if (!InternalPositions.TryGetValue(position.Symbol, out var pos))
            {
                pos = new ClientPosition(
                    PositionResults,
                    position.Symbol,
                    OverallCalculator,
                    RaisePositionUnrealizedUpdated,
                    Level1Provider);

                // A new position is filled before it is stored, so no reader sees it empty.
                pos.Update(position);
                InternalPositions.TryAdd(position.Symbol, pos);
            }
            else
            {
                // The update is applied to the stored position. Listeners get the updated position.
                pos.Update(position);
            }

            // Raised for both new and existing positions, after the update has been applied.
            RaisePositionChanged(pos);
        }

        public override void Reset()
        {
            // Executions are dropped by swapping in an empty bag before the base reset runs.
            _internalExecutions = new ConcurrentBag<Execution>();
            base.Reset();
        }

        public override void UpdateTradingParameters(ITradingParameters newTradingParameters)
        {
            // The base update runs first, so any listener notified by UpdateRiskStatus below
            // already sees the new parameters in place.
            base.UpdateTradingParameters(newTradingParameters);

            if (newTradingParameters.IsBlocked)
            {
                // Only WithinRiskLimits is escalated to OutOfLimits. A warning-line status is kept even if the
                // trader is now flagged blocked.
                if (RiskStatus == TraderRiskStatus.WithinRiskLimits)
                {
                    UpdateRiskStatus(TraderRiskStatus.OutOfLimits);
                }
            }
            else
            {
                // Unblocking drops back to WithinRiskLimits only when there are no orders and no positions
                // at all, including flat or inactive ones. Otherwise the current status stays.
                if (!Orders.Any() && !Positions.Any())
                {
                    UpdateRiskStatus(TraderRiskStatus.WithinRiskLimits);
                }
            }
        }

        public double CalculateBuyingPower(Order order)
        {
            return BuyingPowerCalculator.GetOrderBuyingPower(order);
        }

        public int GetOpenOrdersCount()
        {
            // Counts only orders whose IsActive is true; inactive orders still held in Orders are
            // excluded.
            return Orders.Count(ord => ord.IsActive);
        }

        public PositionUnrealized GetPositionUnrealizedValues(string symbol)
        {
            if (!InternalPositions.TryGetValue(symbol, out var pos))
            {
                // An unknown symbol yields an empty record for this login, symbol and segment
                // rather than null.
                return PositionUnrealized.CreateEmpty(SegmentMarketAndLogin.Login, symbol, SegmentMarketAndLogin.SegmentId);
            }

            var position = pos.Position;

            var values = PositionResults.GetPositionUnrealizedValues(position);

            return PositionUnrealized.Create(SegmentMarketAndLogin.Login, symbol, SegmentMarketAndLogin.SegmentId, values, 
                position.UsedBuyingPower, position.Best);
        }

        public event Action<IReadonlyPosition> PositionChanged;

        /// <summary>
        /// Returns null, with a log line, when the order id is not in this state or when
        /// TryUpdateStatus rejects the message. Only an accepted update is stored and announced
        /// through AddOrUpdateOrderAndNotify.
        /// </summary>
        [CanBeNull]
        public IReadonlyOrder HandleOrderStatusUpdate(OrderStatusUpdate message)
        {
            var order = FindReadWriteOrder(message.OrderId);

            if (order == null)
            {
                logger.Error("Unable to update order status - order '{0}' not found in STS [{1}]", message, SegmentMarketAndLogin);
                return null;
            }

            if (!order.TryUpdateStatus(message))
            {
                logger.Info("Existing order status isn't updated. Existing: [{0}]. Update: [{1}]", order, message);
                return null;
            }

            AddOrUpdateOrderAndNotify(order);

            return order;
        }
        
        private void RaisePositionChanged(CommonPosition commonPosition)
        {
            // Listeners receive the inner Position, not the wrapper.
            var position = commonPosition.Position;
            PositionChanged?.Raise(position);
        }
    }
}
