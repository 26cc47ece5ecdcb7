/*
 * Contract that builds an array of cancel requests for active orders in a segment-related scanning
 * area.
 */
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Tcp.Messages;

namespace Jalvivex.Risks.Cover
{
    public interface ICoverMessagesBuilder<in TScanningArea> where TScanningArea : ISegmentRelated
    {
        CancelOrder[] GetCancelOrdersForActiveOrders(TScanningArea scanningArea);
    }
}
