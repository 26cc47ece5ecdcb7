/*
 * Protobuf notice that a cancel was rejected, built either from the CancelOrder or from the
 * targeted Order. Both constructors copy Id, Symbol, SegmentId and TraderId, but only the Order
 * form also keeps the order. IsInternal and RejectReason are left for the caller to set
 * afterwards.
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
    [ProtoBufMessage(MessageType.CancellationRejected)]
	[ProtoContract]
	public class CancellationRejected : BaseSymbolRelatedMessage, ISegmentMarketAndTraderRelated
	{
		protected CancellationRejected() {}

		/// <summary>
		/// Order stays null on this path.
		/// </summary>
		public CancellationRejected(CancelOrder cancelOrder)
		{
			Id = cancelOrder.Id;
			Symbol = cancelOrder.Symbol;
			SegmentId = cancelOrder.SegmentId;
			TraderId = cancelOrder.TraderId;
		}

		public CancellationRejected(Order order)
		{
			Id = order.Id;
			Symbol = order.Symbol;
			SegmentId = order.SegmentId;
			TraderId = order.TraderId;
			Order = order;
		}

		[ProtoMember(1)]
		public string Id { get; protected set; }

		[ProtoMember(2)]
		public override string Symbol { get; set; }

		[ProtoMember(3)]
		public Guid SegmentId { get; protected set; }

		[ProtoMember(4)]
		public string TraderId { get; protected set; }

		[ProtoMember(5)]
		public Order Order { get; protected set; }

        [ProtoMember(6)]
        public bool IsInternal { get; set; }

        [ProtoMember(7)]
        public CancellationRejectReason RejectReason { get; set; }

		public override string ToString() { return $"ID: {Id}, Symbol: {Symbol}, SegmentId: {SegmentId}, TraderId: {TraderId}, Order: {Order}, IsInternal: {IsInternal} RejectReason: {RejectReason}"; }

		/// <summary>
		/// Makes a shallow copy, so the clone shares the same Order instance and changes to that
		/// order show in both copies.
		/// </summary>
		public CancellationRejected Clone() { return (CancellationRejected)MemberwiseClone(); }

	}
}
