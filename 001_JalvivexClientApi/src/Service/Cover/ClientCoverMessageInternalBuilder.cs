/*
 * Builds the order messages used to cover a trader's exposure. These are cancels for the
 * best-priced active orders on each side, a market order that flattens a position, and a cancel
 * for a single order. Best-price selection filters the orders, splits them into buys and all other
 * sides, then picks the top price level in each group. Covering order ids come from
 * OrderIdsGenerator, which uses the time service when one was supplied and the system UTC clock
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Service.Orders;
using Jalvivex.Common.Time;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;
using Jalvivex.Risks.MarketState;
using NLog;
using NotNull = JetBrains.Annotations.NotNullAttribute;

namespace Jalvivex.ClientApi.Service.Cover
{
    public class ClientCoverMessageInternalBuilder : IClientCoverMessageInternalBuilder
    {
        private readonly OrderIdsGenerator _orderIdsGenerator;
        private readonly ITimeService _timeService;
        private readonly IMarketStateRegistry _marketStateRegistry;

        public ClientCoverMessageInternalBuilder([NotNull] OrderIdsGenerator orderIdsGenerator, ITimeService timeService, [NotNull] IMarketStateRegistry marketStateRegistry)
        {
            _orderIdsGenerator = orderIdsGenerator;
            _timeService = timeService;
            _marketStateRegistry = marketStateRegistry;
        }

        /// <summary>
        /// This is an iterator, so nothing runs and the predicates are not evaluated until the
        /// result is enumerated. For example, active buys at 10, 10 and 9 plus sells at 11 and 12
        /// yield cancels for both buys at 10 and the sell at 11.
        /// </summary>
        public IEnumerable<CancelOrder> CreateBestPriceCancelOrders(IEnumerable<IReadonlyOrder> orders, Side[] fitOrderSides, Func<IReadonlyOrder, bool> isOrderNeedToBeCancelled)
        {
            var activeOrders = orders
                .Where(order => order.IsActive && fitOrderSides.Contains(order.Side) && isOrderNeedToBeCancelled(order))
                .ToList();
            if (!activeOrders.Any())
                yield break;

            // A key of true means buy, and every other side shares the false key. Groups come out
            // in the order their first order appears in the filtered list.
            var orderSideGroups = activeOrders.GroupBy(order => order.Side == Side.Buy).ToArray();
            foreach (var ordersInSide in orderSideGroups)
            {
                var ordersByPrice = ordersInSide.GroupBy(order => order.Price);
                // Buys take the highest price level and other sides take the lowest. This selects
                // the level nearest the opposite side of the book.
                var orderedGroup = ordersInSide.Key ? ordersByPrice.OrderByDescending(g => g.Key) : ordersByPrice.OrderBy(g => g.Key);
                var ordersToCancel = orderedGroup.FirstOrDefault()?.Select(CreateCancelOrder) ?? Enumerable.Empty<CancelOrder>();
                foreach (var cancelOrder in ordersToCancel)
                    yield return cancelOrder;
            }
        }

        public Order CreateCoveringOrderForPosition(IReadonlyPosition position, string customDestination = null, int userId = 0)
        {
            Logger.Trace("Preparing covering order for {0} position: {1}", position.PositionSide, position);

            // The error is only logged, and the build continues with the unknown market.
            if (position.Market == MajorMarkets.Unknown)
            {
                Logger.Error("Could not parse market from symbol: {0}", position);
            }

            IMarketState marketState = null;
            // With a custom destination the registry is not consulted, so marketState stays null.
            // It is never dereferenced, because the ?? in Destination short-circuits.
            if (customDestination == null)
            {
                marketState = _marketStateRegistry[position.Market];
                if (marketState == null)
                {
                    Logger.Error("Market state {0} not defined", position.Market);
                    return null;
                }
            }

            var id = (_timeService != null
                     ? _orderIdsGenerator.CreateNewId(position.TraderId, position.Market, _timeService)
                     : _orderIdsGenerator.CreateNewId(position.TraderId, position.Market, DateTime.UtcNow));
            return new Order
            {
                Id = id,
                TraderId = position.TraderId,
                Symbol = position.Symbol,
                SegmentId = position.SegmentId,
                Side = position.PositionSide == PositionSide.Long ? Side.Sell : Side.Buy,
                Destination = customDestination ?? marketState.AutoFlatDestination,
                DisplayQty = position.GetUnsignedQty(),
                Qty = position.GetUnsignedQty(),
                OrderType = OrderType.Market,
                Price = 0,
                TriggerPrice = 0,
                Status = OrderStatus.New,
                UserId = userId,
                OrderDependencies = new OrderDependency[0]
            };
        }

        /// <summary>
        /// Returns null for a null order, so callers must handle a null cancel. The cancel copies
        /// the order's identity fields and is marked as user-initiated.
        /// </summary>
        public CancelOrder CreateCancelOrder(IReadonlyOrder order)
        {
            if (order == null)
            {
                Logger.Error("Can't cancel null order.");
                return null;
            }

            return new CancelOrder
            {
                Id = order.Id,
                Symbol = order.Symbol,
                TraderId = order.TraderId,
                Who = WhoCancel.User,
                SegmentId = order.SegmentId
            };
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
