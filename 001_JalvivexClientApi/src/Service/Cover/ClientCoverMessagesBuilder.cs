/*
 * Builds cover messages for one trader, mostly scoped to a ticker within a segment. It reads the
 * trader's orders and position from the trade-state provider. It then hands message construction
 * to either the common builder or the internal builder. The cancel methods narrow orders by exact
 * symbol, side or best price and return arrays. The Find methods return a single cancel or order,
 * or null when nothing qualifies.
 */
using System;
using System.Linq;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Risks.Cover;
using NLog;
using NotNull = JetBrains.Annotations.NotNullAttribute;

namespace Jalvivex.ClientApi.Service.Cover
{
    public class ClientCoverMessagesBuilder : ICoverMessagesBuilder<TickerInSegment>
    {
        /// <summary>
        /// Every provider lookup in this class is scoped to this trader id.
        /// </summary>
        private readonly string _traderId;
        private readonly ITradeStateProvider _tradeStateProvider;
        private readonly IDefaultDestinationProvider _defaultDestinationProvider;
        private readonly ICommonCoverMessagesBuilder _commonCoverMessagesBuilder;
        private readonly IClientCoverMessageInternalBuilder _internalBuilder;

        public ClientCoverMessagesBuilder(
            string traderId,
            [NotNull] ICommonCoverMessagesBuilder commonCoverMessagesBuilder,
            [NotNull] ITradeStateProvider tradeStateProvider,
            [NotNull] IDefaultDestinationProvider defaultDestinationProvider,
            [NotNull] IClientCoverMessageInternalBuilder internalBuilder
        )
        {
            _traderId = traderId;
            _tradeStateProvider = tradeStateProvider;
            _defaultDestinationProvider = defaultDestinationProvider;
            _internalBuilder = internalBuilder;
            _commonCoverMessagesBuilder = commonCoverMessagesBuilder;
        }

        /// <summary>
        /// Even with an always-true predicate, the exact-symbol check in
        /// GetCancelOrdersForFittingActiveOrders still applies.
        /// </summary>
        public CancelOrder[] GetCancelOrdersForActiveOrders(TickerInSegment tickerInSegment) =>
            GetCancelOrdersForFittingActiveOrders(tickerInSegment, order => true);

        /// <summary>
        /// A null or empty side list yields an empty array rather than cancels for every side.
        /// </summary>
        public CancelOrder[] GetCancelOrdersBySide(TickerInSegment tickerInSegment, params Side[] orderSide) => orderSide == null || !orderSide.Any() ?
            new CancelOrder[0] :
            GetCancelOrdersForFittingActiveOrders(tickerInSegment, order => orderSide.Contains(order.Side));

        /// <summary>
        /// Only priced orders for the exact ticker qualify, excluding the two Unknown order types.
        /// An order with price 0, such as the market orders built for covering, is therefore never
        /// picked. ToArray forces the lazy iterator to run once here.
        /// </summary>
        public CancelOrder[] GetBestCancelOrders(TickerInSegment tickerInSegment, Side[] orderSides) =>
            _internalBuilder.CreateBestPriceCancelOrders(_tradeStateProvider.GetActiveOrders(_traderId, tickerInSegment.Ticker, tickerInSegment.SegmentId), orderSides, order =>
                order.Symbol.Equals(tickerInSegment.Ticker) && order.OrderType != OrderType.Unknown100 && order.OrderType != OrderType.Unknown101 && order.Price > 0).ToArray();

        /// <summary>
        /// Adds an exact, case-sensitive symbol match on top of the caller's predicate. The active
        /// orders come from the provider's ticker and segment lookup.
        /// </summary>
        private CancelOrder[] GetCancelOrdersForFittingActiveOrders(TickerInSegment tickerInSegment, Func<IReadonlyOrder, bool> isOrderFit) =>
            _commonCoverMessagesBuilder.GetCancelOrdersForFittingActiveOrders(
                _tradeStateProvider.GetActiveOrders(_traderId, tickerInSegment.Ticker, tickerInSegment.SegmentId),
                order => order.Symbol.Equals(tickerInSegment.Ticker) && isOrderFit(order))
            .ToArray();

        /// <summary>
        /// Covers all of the trader's orders across every ticker and segment, with no symbol or
        /// side filter.
        /// </summary>
        public CancelOrder[] GetCancelOrdersForActiveOrders() =>
            _commonCoverMessagesBuilder.GetCancelOrdersForFittingActiveOrders(_tradeStateProvider.GetAllOrders(_traderId), order => true)
                                       .ToArray();

        /// <summary>
        /// Returns null when the provider finds no matching order; otherwise a cancel is built
        /// through the internal builder.
        /// </summary>
        public CancelOrder FindCancelOrderForFirstPlacedActiveOrder(TickerInSegment tickerInSegment)
        {
            var order = _tradeStateProvider.FindFirstPlacedActiveOrder(_traderId, tickerInSegment.Ticker, tickerInSegment.SegmentId);
            return order != null ?
                CreateCancelOrder(order) :
                null;
        }

        public CancelOrder FindCancelOrderForLastPlacedActiveOrder(TickerInSegment tickerInSegment)
        {
            var order = _tradeStateProvider.FindLastPlacedActiveOrder(_traderId, tickerInSegment.Ticker, tickerInSegment.SegmentId);
            return order != null ?
                CreateCancelOrder(order) :
                null;
        }

        public CancelOrder FindCancelOrder(string orderId)
        {
            var order = _tradeStateProvider.FindOrder(_traderId, orderId);
            return order != null ?
                CreateCancelOrder(order) :
                null;
        }

        public CancelOrder CreateCancelOrder(IReadonlyOrder order) => _internalBuilder.CreateCancelOrder(order);

        /// <summary>
        /// Returns null whenever any active order exists for the ticker, so a covering order is
        /// never produced alongside working orders.
        /// </summary>
        public Order FindCoveringOrderForNonflatPosition(TickerInSegment tickerInSegment)
        {
            var activeOrders = _tradeStateProvider.GetActiveOrders(_traderId, tickerInSegment.Ticker, tickerInSegment.SegmentId);
            if (activeOrders.Any())
            {
                Logger.Warn("Can't cover position in {0} for {1} - active orders exist", tickerInSegment, _traderId);
                return null;
            }

            var position = _tradeStateProvider.FindPosition(_traderId, tickerInSegment.Ticker, tickerInSegment.SegmentId);
            if (position == null)
                return null;

            // Long and short positions go on to the covering order. Flat returns null silently,
            // and any other value is logged as an error.
            switch (position.PositionSide)
            {
                case PositionSide.Long:
                case PositionSide.Short:
                    break;
                case PositionSide.Flat:
                    return null;
                default:
                    Logger.Error("Position unsupported side: {0}", position);
                    return null;
            }

            // The provider's default destination is passed as the custom destination, so the
            // market-state registry is consulted only when that destination is null.
            return _internalBuilder.CreateCoveringOrderForPosition(position, _defaultDestinationProvider.GetDefaultDestination(position.Market));
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
