/*
 * Carries an order's status change as a protobuf message. ProduceFromOrder copies the trader,
 * order id, status, segment and market from an Order. It copies the reject reason and reject
 * message only when the order is rejected. ToString follows the same rule, so rejection details
 * appear in the text only for rejected updates.
 */
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    /// <inheritdoc cref="ISegmentMarketAndTraderRelated" />
    [ProtoContract]
    [ProtoBufMessage(MessageType.OrderStatusUpdate)]
    public class OrderStatusUpdate : ISegmentMarketAndTraderRelated
    {
        /// <inheritdoc />
        [ProtoMember(1)]
        public string TraderId { get; set; }

        /// <inheritdoc />
        [ProtoMember(2)]
        public string OrderId { get; set; }

        /// <inheritdoc />
        [ProtoMember(3)]
        public OrderStatus NewStatus { get; set; }

        /// <inheritdoc />
        [ProtoMember(4)]
        public RejectReasons RejectReason { get; set; }

        /// <inheritdoc />
        [ProtoMember(5)]
        public LocalizedString RejectMessage { get; set; }

        /// <summary>
        /// Protobuf field 6, filled from the order's segment by ProduceFromOrder.
        /// </summary>
        [ProtoMember(6)]
        public System.Guid SegmentId { get; set; }

        [ProtoMember(7)]
        public MajorMarkets Market { get; set; }

        public static OrderStatusUpdate ProduceFromOrder(Order order)
        {
            var update = new OrderStatusUpdate
            {
                TraderId = order.TraderId,
                OrderId = order.Id,
                NewStatus = order.Status,
                SegmentId = order.SegmentId,
                Market = order.Market
            };

            // For any other status the reject fields keep their defaults: the enum default and a
            // null message. Readers should check NewStatus before relying on them.
            if (order.Status == OrderStatus.Rejected)
            {
                update.RejectReason = order.RejectReason;
                update.RejectMessage = order.RejectMessage;
            }

            // The caller gets a new instance that holds its own field values, so later changes to
            // the order's status do not change this update.
            return update;
        }

        public override string ToString()
        {
            var result = $"TraderId: {TraderId}, OrderId: {OrderId}, NewStatus: {NewStatus}, SegmentId: {SegmentId}, Market: {Market}";
            // Uses the same condition as ProduceFromOrder, so the default reject fields of a
            // non-rejected update are not printed.
            if (NewStatus == OrderStatus.Rejected)
                result += $", RejectReason: {RejectReason}, RejectMessage: {RejectMessage}";

            return result;
        }
    }
}
