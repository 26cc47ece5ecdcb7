/*
 * Builds the messages used to cover a trader: market orders that close whole positions and cancel
 * requests for active orders. CreateCoveringOrdersForPositions looks up the market state once,
 * filters positions by side and passes the market's autoflat destination to
 * CreateCoveringOrderForPosition. That method takes a new order ID from the generator and the time
 * service. GetCancelOrdersForFittingActiveOrders keeps active orders that pass a caller predicate
 * and maps each through CreateCancelOrder, which stamps the configured WhoCancel value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Service.Orders;
using Jalvivex.Common.Time;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Jalvivex.Risks.MarketState;
using NLog;

namespace Jalvivex.Risks.Cover
{
    public interface ICommonCoverMessagesBuilder
    {
        IEnumerable<CancelOrder> GetCancelOrdersForFittingActiveOrders(IEnumerable<IReadonlyOrder> orders,
            Func<IReadonlyOrder, bool> isOrderNeedToBeCancelled);

        /// <summary>
        /// Будет создавать ордера на сдачу/снятие позиции с рынка.
        /// </summary>
        /// <param name="positions">Позиции для которых нужно создать ордера. Находиться внее вызывающего кода.</param>
        /// <param name="coveringPositionSide">Сторона позиции, которая будет закрываться</param>
        /// <param name="market">Конкретный рынок на котором необходимо создать ордера.</param>
        /// <param name="userId">Идентификатор пользователя на сервере.</param>
        /// <returns>Ордера разворачивающие позиции. Внутри метода</returns>
        IEnumerable<Order> CreateCoveringOrdersForPositions(
            IEnumerable<IReadonlyPosition> positions,
            PositionSide coveringPositionSide,
            MajorMarkets market,
            int userId = default);
    }

    public class CommonCoverMessagesBuilder : ICommonCoverMessagesBuilder
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly OrderIdsGenerator _orderIdsGenerator;
        private readonly ITimeService _timeService;
        private readonly IMarketStateRegistry _marketStateRegistry;
        /// <summary>
        /// Recorded as the Who of every cancel request this builder creates.
        /// </summary>
        private readonly WhoCancel _whoCancel;

        public CommonCoverMessagesBuilder(OrderIdsGenerator orderIdsGenerator, IMarketStateRegistry marketStateRegistry, ITimeService timeService, WhoCancel whoCancel)
        {
            _orderIdsGenerator = orderIdsGenerator;
            _marketStateRegistry = marketStateRegistry;
            _timeService = timeService;
            _whoCancel = whoCancel;
        }

        /// <summary>
        /// Создает ордер разворачивающий позицию на клиенте по всей ее длине.
        /// </summary>
        /// <param name="position">Позиция, которую нужно развернуть</param>
        /// <param name="userId">Идентификатор пользователя на сервере.</param>
        /// <returns>Ордер разворачивающий позицию.</returns>
        [VisibleForTesting]
        public Order CreateCoveringOrderForPosition(IReadonlyPosition position, string customDestination = default, int userId = default)
        {
            Logger.Trace("Preparing covering order for {0} position: {1}", position.PositionSide, position);
            // A missing market is only logged; building continues with the default market value.
            if (position.Market == default)
            {
                Logger.Error("Could not parse market from symbol: {0}", position);
            }

            IMarketState marketState = default;
            // When the caller gives a destination, the market state registry is not consulted. A
            // null destination with no registered market state makes this return null.
            if (customDestination == default)
            {
                marketState = _marketStateRegistry[position.Market];
                if (marketState == default)
                {
                    Logger.Error("Market state {0} not defined", position.Market);
                    return default;
                }
            }

            // Without a time service the ID is built from the current UTC time instead.
            var id = _timeService != default
                ? _orderIdsGenerator.CreateNewId(position.TraderId, position.Market, _timeService)
                : _orderIdsGenerator.CreateNewId(position.TraderId, position.Market, DateTime.UtcNow);

            // A market order for the whole unsigned quantity on the opposite side: Long is sold
            // and any other position side is bought. For example, short 300 gives a Buy of 300
            // with DisplayQty 300. The custom destination wins over the market's autoflat
            // destination.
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
                Price = default,
                TriggerPrice = default,
                Status = OrderStatus.New,
                UserId = userId,
                OrderDependencies = Array.Empty<OrderDependency>()
            };
        }

        /// <summary>
        /// Создает ордера на отмену активных пассивных ордеров.
        /// </summary>
        /// <param name="orders">Пассивные ордера.</param>
        /// <returns>Отмена ордеров.</returns>
        public IEnumerable<CancelOrder> GetCancelOrdersForFittingActiveOrders(IEnumerable<IReadonlyOrder> orders,
            Func<IReadonlyOrder, bool> isOrderNeedToBeCancelled)
        {
            // Deferred: the predicate runs only for active orders, and no cancel request exists
            // until the caller enumerates the result, once per enumeration.
            return orders
                .Where(order => order.IsActive && isOrderNeedToBeCancelled(order))
                .Select(CreateCancelOrder);
        }

        public IEnumerable<Order> CreateCoveringOrdersForPositions(
            IEnumerable<IReadonlyPosition> positions,
            PositionSide coveringPositionSide,
            MajorMarkets market,
            int userId = 0)
        {
            // A market with no registered state yields an empty sequence rather than an error.
            var marketState = _marketStateRegistry[market];
            if (marketState == default)
            {
                Logger.Error("Market state {0} not found", market);
                return Enumerable.Empty<Order>();
            }

            // If this destination is null, each position falls back to a registry lookup by its
            // own market inside CreateCoveringOrderForPosition.
            var autoflatDestination = marketState.AutoFlatDestination;

            // Evaluation is deferred, so each enumeration calls CreateCoveringOrderForPosition
            // again and asks the generator for new IDs; enumerating twice yields two sets of
            // orders. Positions whose order could not be built are dropped.
            return positions
                .Where(pos => pos.PositionSide == coveringPositionSide)
                .Select(pos => CreateCoveringOrderForPosition(pos, autoflatDestination, userId))
                .Where(order => order != default);
        }

        /// <summary>
        /// Null input is logged and yields null rather than throwing.
        /// </summary>
        public CancelOrder CreateCancelOrder(IReadonlyOrder order)
        {
            if (order == default)
            {
                Logger.Error("Can't cancel null order.");
                return default;
            }

            // Only identity fields are copied; the request refers to the order by Id, Symbol,
            // TraderId and SegmentId.
            return new CancelOrder
            {
                Id = order.Id,
                Symbol = order.Symbol,
                TraderId = order.TraderId,
                SegmentId = order.SegmentId,
                Who = _whoCancel
            };
        }
    }
}
