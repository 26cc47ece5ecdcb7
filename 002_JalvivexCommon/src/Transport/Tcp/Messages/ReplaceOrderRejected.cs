/*
 * Reports that an order replacement was refused. It carries the id, symbol, segment and trader of
 * the order involved, plus the orders themselves. Built from a ReplaceOrder, it takes those fields
 * from the new order and leaves OldOrder null. Built from both orders, it takes them from the old
 * order. ToString prints a placeholder when OldOrder is absent.
 */
using System;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    /// <inheritdoc cref="BaseSymbolRelatedMessage" />
    /// <inheritdoc cref="ISegmentMarketAndTraderRelated" />
    [ProtoContract]
    [ProtoBufMessage(MessageType.ReplaceOrderRejected)]
    public class ReplaceOrderRejected : BaseSymbolRelatedMessage, ISegmentMarketAndTraderRelated
    {
        protected ReplaceOrderRejected() // for serializer
        {
        }

        /// <summary>
        /// Reads NewOrder's fields right away, so a null NewOrder or a null argument throws
        /// NullReferenceException.
        /// </summary>
        public ReplaceOrderRejected(ReplaceOrder replaceOrder)
        {
            Id = replaceOrder.OldId;
            NewOrder = replaceOrder.NewOrder;
            Symbol = NewOrder.Symbol;
            SegmentId = NewOrder.SegmentId;
            TraderId = NewOrder.TraderId;
        }

        /// <summary>
        /// Both orders are stored by reference, and the identity fields come only from oldOrder.
        /// </summary>
        public ReplaceOrderRejected(Order oldOrder, Order newOrder)
        {
            Id = oldOrder.Id;
            Symbol = oldOrder.Symbol;
            SegmentId = oldOrder.SegmentId;
            TraderId = oldOrder.TraderId;
            OldOrder = oldOrder;
            NewOrder = newOrder;
        }

        /// <summary>ID of the attempted-to-be-replaced order</summary>
        [ProtoMember(1)]
        public string Id { get; protected set; }

        [ProtoMember(2)]
        public override string Symbol { get; set; }

        [ProtoMember(3)]
        public Guid SegmentId { get; protected set; }

        [ProtoMember(4)]
        public string TraderId { get; protected set; }

        [ProtoMember(5)]
        public Order OldOrder { get; protected set; }

        [ProtoMember(6)]
        public Order NewOrder { get; protected set; }

        /// <summary>
        /// Prints "&lt;not found&gt;" in place of OldOrder when it is null, which is always the
        /// case after the ReplaceOrder constructor.
        /// </summary>
        public override string ToString() => "ID: " + Id + ", Symbol: " + Symbol + ", " +
                                             $"SegmentId: {SegmentId}, " + "TraderId: " + TraderId + ", OldOrder: " +
                                             (OldOrder?.ToString() ?? "<not found>") + ", " +
                                             $"NewOrder: {NewOrder}";

        /// <summary>
        /// Shallow copy: the OldOrder and NewOrder references are shared with the original.
        /// </summary>
        public ReplaceOrderRejected Clone() => (ReplaceOrderRejected) MemberwiseClone();
    }
}
