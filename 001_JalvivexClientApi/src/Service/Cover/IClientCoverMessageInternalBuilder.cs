/*
 * Builds covering messages: cancel orders for orders that match the given sides and predicate, one
 * cancel order, and a covering order for a position. The destination and user id are optional and
 * default to null and 0.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientApi.Service.Cover
{
    public interface IClientCoverMessageInternalBuilder
    {
        IEnumerable<CancelOrder> CreateBestPriceCancelOrders(IEnumerable<IReadonlyOrder> orders, Side[] fitOrderSides, Func<IReadonlyOrder, bool> isOrderNeedToBeCancelled);

        Order CreateCoveringOrderForPosition(IReadonlyPosition position, string customDestination = null, int userId = 0);

        CancelOrder CreateCancelOrder(IReadonlyOrder order);
    }
}
