/*
 * Keeps one trader's orders and per-symbol positions for a single segment, market and login, and
 * answers risk questions from them. These include position side, open position count, buying
 * power, and whether an order closes or reverses a position. Orders enter through
 * AddOrUpdateOrderAndNotify, which stores them and then raises OrderActivated or OrderDeactivated
 * according to IsActive. Derived classes fill InternalPositions. Reset and Dispose dispose and
 * clear the positions. A change of commission rate through UpdateInternalTradingParams
 * recalculates commission on every stored position.
 */
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Jalvivex.Risks.BuyingPower;
using Jalvivex.Risks.Fees;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Order = Jalvivex.Common.Transport.Tcp.Messages.Data.Order;

namespace Jalvivex.Risks.TraderState
{
    public abstract class SegmentTraderState<T> : ISegmentTraderState
        where T : CommonPosition
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Holds the orders saved by AddOrUpdateOrder. Lookups by id and by symbol, and the
        /// buy/sell leftover queries, all go through it.
        /// </summary>
        private readonly OrdersContainer _orders = new OrdersContainer();

        /// <summary>
        /// Keyed by symbol. Each value exposes its IReadonlyPosition through Position. This class
        /// only reads, disposes and clears the entries; derived classes add them.
        /// </summary>
        protected readonly ConcurrentDictionary<string, T> InternalPositions = new ConcurrentDictionary<string, T>();

        protected readonly OverallCalculator OverallCalculator = new OverallCalculator();
        protected readonly IBrokerCommissionCalculator BrokerCommissionCalculator;
        protected readonly ILevel1Provider Level1Provider;
        protected readonly IPositionResults PositionResults;
        protected readonly IBuyingPowerCalculator BuyingPowerCalculator;
        /// <summary>
        /// Makes Dispose run its body once. Later calls return without raising Disposing again.
        /// </summary>
        private bool _disposed;

        protected SegmentTraderState(
            SegmentMarketAndLogin segmentMarketAndLogin,
            IPositionResults positionResults,
            IBuyingPowerCalculator calculator,
            IBrokerCommissionCalculator brokerCommissionCalculator,
            ILevel1Provider level1Provider,
            ITradingParameters traderParameters,
            int userId = 0)
        {
            logger.Trace("Creating STS for {0}", segmentMarketAndLogin);

            SegmentMarketAndLogin = segmentMarketAndLogin;
            // UserId is 0 when the caller does not supply one.
            UserId = userId;
            MarketAndLogin = segmentMarketAndLogin.MarketAndLogin;
            TradingParameters = traderParameters;
            PositionResults = positionResults;
            BuyingPowerCalculator = calculator;
            BrokerCommissionCalculator = brokerCommissionCalculator;
            Level1Provider = level1Provider;
        }

        public abstract TraderRiskStatus RiskStatus { get; }

        public virtual void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            // Disposing is raised before ClearPositions, so handlers still see the positions.
            Disposing?.Invoke();

            ClearPositions();

            logger.Trace("STS for [{0}] has been disposed", SegmentMarketAndLogin);
        }

        // ReSharper disable once InconsistentNaming
        public event Action Disposing;

        public ITradingParameters TradingParameters { get; private set; }

        public virtual void UpdateTradingParameters(ITradingParameters newTradingParameters)
        {
            UpdateInternalTradingParams(newTradingParameters);
        }

        protected bool UpdateInternalTradingParams(ITradingParameters newTradingParameters)
        {
            // TradingParameters must already be set, as the constructor does. Commissions are
            // recalculated only when the rate actually changes; the same rate gives a difference
            // of 0 and skips the work.
            var shouldRecalcCommissions = Math.Abs(TradingParameters.CommissionRate - newTradingParameters.CommissionRate) > double.Epsilon;

            // Assigned before recalculation because RecalculateCommission reads the rate and
            // market from TradingParameters.
            TradingParameters = newTradingParameters;
            if (shouldRecalcCommissions)
            {
                RecalculateCommission();
            }

            // True tells derived overrides that commissions were recalculated.
            return shouldRecalcCommissions;
        }

        private void RecalculateCommission()
        {
            // Loops over a list copy of the positions, so entries added or removed meanwhile do
            // not change the pass.
            foreach (var position in InternalPositions.Values.ToList())
            {
                position.RecalculateCommission(TradingParameters.CommissionRate.ToCommissionValue(BrokerCommissionCalculator, TradingParameters.Market));
            }
        }

        public IEnumerable<IReadonlyOrder> Orders => _orders.Orders;

        public abstract IEnumerable<IReadonlyExecution> Executions { get; }

        public string TraderName => SegmentMarketAndLogin.Login;

        public int UserId { get; }

        public SegmentMarketAndLogin SegmentMarketAndLogin { get; }

        /// <summary>
        /// Returns a new list on each call, a snapshot rather than a live view.
        /// </summary>
        public IEnumerable<IReadonlyPosition> Positions
            => InternalPositions.Select(x => x.Value.Position).ToList();

        public Currencies Currency => SegmentMarketAndLogin.Market.GetCurrency();

        public MarketAndLogin MarketAndLogin { get; }

        /// <summary>
        /// The net quantity from OverallCalculator decides Long or Short. When it is zero but some
        /// position is not flat, for example when holdings offset each other, the result is
        /// TempFlat rather than Flat.
        /// </summary>
        public PositionSide GetUserPositionSide()
        {
            var totalQty = OverallCalculator.PositionsQty;
            if (totalQty > 0)
                return PositionSide.Long;
            if (totalQty < 0)
                return PositionSide.Short;
            if (Positions.Any(pos => pos.PositionSide != PositionSide.Flat))
                return PositionSide.TempFlat;
            return PositionSide.Flat;
        }

        public long GetOrdersQtyLeftToBuy(IReadonlyOrder res)
        {
            return _orders.GetOrdersQtyLeftToBuy(res);
        }

        public long GetOrdersQtyLeftToSell(IReadonlyOrder res)
        {
            return _orders.GetOrdersQtyLeftToSell(res);
        }

        /// <summary>
        /// Sums buying power of active MarketOnClose orders only. It uses the same calculator as
        /// NewOrderBuyingPower.
        /// </summary>
        public double GetMarketOnCloseBPUsed()
        {
            return
                _orders.Orders.Where(ord => ord.IsActive && ord.OrderType == OrderType.MarketOnClose)
                    .Sum(BuyingPowerCalculator.GetOrderBuyingPower);
        }

        /// <summary>
        /// A symbol is in use if it has a nonzero position or any active order.
        /// </summary>
        public bool HasUsages(string symbol)
        {
            var position = FindPosition(symbol);
            if (position != null && position.Qnty != 0)
            {
                return true;
            }

            return _orders.HasActiveOrders(symbol);
        }

        public IOverallProvider Overalls => OverallCalculator;

        public IReadonlyOrder FindOrder(string id)
        {
            return _orders.FindOrder(id);            
        }

        /// <summary>
        /// Same lookup as FindOrder, but returns the writable Order for derived classes.
        /// </summary>
        protected Order FindReadWriteOrder(string id)
        {
            return _orders.FindOrder(id);
        }

        public bool IsOrderExists(string orderId)
        {
            return _orders.FindOrder(orderId) != null;
        }

        public IReadonlyPosition FindPosition(string symbol)
        {
            if (!InternalPositions.TryGetValue(symbol, out T pos))
            {
                return null;
            }

            return pos.Position;
        }

        /// <summary>
        /// Without orders, counts symbols with nonzero positions. With orders, the set also takes
        /// symbols that have only active orders, each counted once. Example: positions in A and B,
        /// plus active orders on B and C, gives 3.
        /// </summary>
        public int GetOpenPositionsCount(bool includeOrders = false)
        {
            if (!includeOrders)
            {
                return InternalPositions.Values.Count(pos => pos.Position.Qnty != 0);
            }

            var usedInPositions = new HashSet<string>(InternalPositions.Where(pair => pair.Value.Position.Qnty != 0)
                .Select(pair => pair.Key));
            var activeOrderSymbols = _orders.Orders.Where(o => o.IsActive && !usedInPositions.Contains(o.Symbol))
                .Select(o => o.Symbol);
            usedInPositions.UnionWith(activeOrderSymbols);
            return usedInPositions.Count;
        }

        public double GetUsedBuyingPower()
        {
            return BuyingPowerCalculator.GetUsedBuyingPower(this);
        }

        /// <summary>
        /// Closing means the order, together with the other active opposite-side orders, stays
        /// within the position size.
        /// </summary>
        public bool IsClosingOrder(IReadonlyOrder order)
        {
            return IsCoveringOrder(order, CoveringType.PositionQty);
        }

        /// <summary>
        /// Reverting allows up to twice the position size. That lets an order flip a long into a
        /// short of the same size.
        /// </summary>
        public bool IsRevertingOrder(IReadonlyOrder order)
        {
            return IsCoveringOrder(order, CoveringType.DoublePositionQty);
        }

        public event EventHandler<IReadonlyOrder> OrderActivated;

        public event EventHandler<IReadonlyOrder> OrderDeactivated;

        public event Action<IReadonlyTraderState> RiskStatusChanged;

        public event EventHandler<PositionUnrealizedUpdatedEventArgs> PositionUpdated;

        public event EventHandler ResetOccurred;

        public void AddOrUpdateOrderAndNotify(Order order)
        {
            AddOrUpdateOrder(order);
            // The order is stored before the event, so handlers can already find it by id.
            PushEvent(order);
        }

        private void AddOrUpdateOrder(Order order)
        {
            // A mismatch is only logged; the order is still saved here.
            if (SegmentMarketAndLogin != order.CreateSegmentMarketAndLogin())
            {
                logger.Error("Storing order {0} in wrong STS [{1}]", order, SegmentMarketAndLogin);
            }

            _orders.Save(order);
        }

        protected void RemoveOrderById(string orderId)
        {
            _orders.RemoveById(orderId);
        }

        private void PushEvent(IReadonlyOrder order)
        {
            if (order.IsActive)
            {
                logger.Debug("Order {0} activated with status {1}", order.Id, order.Status);
                EventUtil.Raise(OrderActivated, this, order);
            }
            else
            {
                logger.Debug("Order {0} deactivated with status {1}", order.Id, order.Status);
                EventUtil.Raise(OrderDeactivated, this, order);
            }
        }

        /// <summary>
        /// All state is cleared before ResetOccurred fires, so handlers see it empty. Unlike
        /// Dispose, Reset neither sets _disposed nor raises Disposing.
        /// </summary>
        public virtual void Reset()
        {
            _orders.Clear();
            ClearPositions();
            OverallCalculator.Reset();

            EventUtil.Raise(ResetOccurred, this);
        }

        private void ClearPositions()
        {
            // Each position is disposed before the map is emptied.
            foreach (var position in InternalPositions.Values)
            {
                position.Dispose();
            }

            InternalPositions.Clear();
        }

        /// <summary>
        /// Buying power is priced on a clone carrying only the exposure-increasing quantity; the
        /// passed order is left unchanged. Example: long 100, sell 250, no other orders. The cover
        /// amount is 200, so the clone gets 50.
        /// </summary>
        public double NewOrderBuyingPower(Order order)
        {
            var ord = order.Clone();
            ord.Qty = IncreasingPartQty(order);            
            return BuyingPowerCalculator.GetOrderBuyingPower(ord);
        }

        /// <summary>
        /// False when there is no position for the symbol, when the order adds to the position, or
        /// when its quantity exceeds the cover amount. Otherwise it is true only if no part of the
        /// order, after the other opposite-side active orders, goes beyond the cover amount.
        /// </summary>
        private bool IsCoveringOrder(IReadonlyOrder order, CoveringType positionQtyMultiplier)
        {
            if (!InternalPositions.TryGetValue(order.Symbol, out var position))
            {
                return false;
            }

            var posQty = position.Position.GetUnsignedQty();
            var posQtyToCover = GetQtyToCover(posQty, positionQtyMultiplier);
            if (IsIncrease(position.Position, order) || posQtyToCover < order.Qty)
            {
                return false;
            }

            return GetOppositeDirectionIncreasingQty(order, position.Position.PositionSide, posQtyToCover) == 0;
        }

        private long IncreasingPartQty(Order order)
        {
            // With no position for the symbol, the whole order increases exposure.
            if (!InternalPositions.TryGetValue(order.Symbol, out var position))
            {
                // there is no position
                return order.Qty;
            }

            var posQty = position.Position.GetUnsignedQty();
            if (IsIncrease(position.Position, order))
            {
                // it is an increase in the position
                return order.Qty;
            }

            // it closes the position; partially or totally
            var posQtyToCover = GetQtyToCover(posQty, CoveringType.DoublePositionQty);
            return GetOppositeDirectionIncreasingQty(order, position.Position.PositionSide, posQtyToCover);
        }

        /// <summary>
        /// A zero position counts as an increase for any side. Any non-Buy side counts as adding to
        /// a short.
        /// </summary>
        private static bool IsIncrease(IReadonlyPosition position, IReadonlyOrder order)
        {
            return position.Qnty == 0
                    || position.Qnty > 0 && order.Side == Side.Buy
                    || position.Qnty < 0 && order.Side != Side.Buy;
        }

        /// <summary>
        /// The cover amount is the unsigned position times the enum value: 1 for closing, 2 for
        /// reverting.
        /// </summary>
        private long GetQtyToCover(long unsignedPositionQty, CoveringType coveringType)
        {
            return unsignedPositionQty * (int)coveringType;
        }

        /// <summary>
        /// Returns how much of this order lies beyond posQty after the remaining quantity of other
        /// active orders working against the position.
        /// </summary>
        private long GetOppositeDirectionIncreasingQty(IReadonlyOrder order, PositionSide currentPositionSide, long posQty)
        {
            var activeOrders = _orders.FindAllForSymbol(order.Symbol);
            // When the container has nothing for the symbol, only this order's own quantity is
            // compared with posQty.
            if (activeOrders == null)
            {
                if (posQty >= order.Qty)
                {
                    return 0;
                }

                return order.Qty - posQty;
            }

            // For a long position the opposite orders are non-Buy; for any other side they are Buy
            // orders. This order is excluded by id so it is not counted twice if already stored.
            var ordersQueue = currentPositionSide == PositionSide.Long
                ? activeOrders
                    .Where(ord => ord.IsActive && ord.Side != Side.Buy && ord.Id != order.Id)
                    .ToList()
                : activeOrders
                    .Where(ord => ord.IsActive && ord.Side == Side.Buy && ord.Id != order.Id)
                    .ToList();
            var ordersLeftToExecute = ordersQueue
                .Select(ord => ord.RemainingQty)
                .Sum();
            // If other orders already use up posQty, the whole order counts as increasing.
            if (posQty <= ordersLeftToExecute)
            {
                return order.Qty;
            }

            // Example: posQty 100, other orders leave 70, this order is 50. The total is 120, so
            // 20 is returned.
            ordersLeftToExecute += order.Qty;
            if (posQty < ordersLeftToExecute)
            {
                return ordersLeftToExecute - posQty;
            }

            return 0;
        }

        protected void RaisePositionUnrealizedUpdated(CommonPosition position, PositionUnrealizedUpdatedEventArgs args)
        {
            // Forwards only args to PositionUpdated subscribers.
            PositionUpdated?.Invoke(this, args);
        }

        protected void RaiseRiskStatusChanged()
        {
            RiskStatusChanged?.Invoke(this);
        }

        public override string ToString() =>SegmentMarketAndLogin.ToString();

        public MajorMarkets Market => SegmentMarketAndLogin.Market;

        public Guid SegmentId => SegmentMarketAndLogin.SegmentId;

        /// <summary>
        /// The values are used as multipliers in GetQtyToCover.
        /// </summary>
        private enum CoveringType
        {
            PositionQty = 1,
            DoublePositionQty = 2
        }
    }
}
