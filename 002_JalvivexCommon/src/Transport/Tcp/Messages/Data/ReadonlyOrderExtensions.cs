/*
 * Builds a new order from an existing one by cloning it and resetting its identity and state.
 */
using Jalvivex.Config.Enums;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
    public static class ReadonlyOrderExtensions
    {
        /// <summary>
        /// Keeps all cloned fields except three: Id becomes newOrderId, Status becomes Unknown, and
        /// ExchangeOrderId is reset to Order.UnsetExchangeOrderId.
        /// </summary>
        public static Order CloneToNewOrder(this IReadonlyOrder order, string newOrderId)
        {
            var newOrder = order.Clone();

            newOrder.Id = newOrderId;
            newOrder.Status = OrderStatus.Unknown;
            newOrder.ExchangeOrderId = Order.UnsetExchangeOrderId;

            return newOrder;
        }
    }
}
