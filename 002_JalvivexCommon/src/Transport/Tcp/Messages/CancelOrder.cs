/*
 * Protobuf message asking to cancel the order with the given Id, tagged with who cancels. It also
 * carries the symbol, segment id and trader id that ISegmentMarketAndTraderRelated exposes.
 */
using System;
using Jalvivex.Common.Domain;
using Jalvivex.Common.MarketDateTime;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoBufMessage(MessageType.CancelOrder)]
	[ProtoContract]
	public class CancelOrder : BaseSymbolRelatedMessage, ISegmentMarketAndTraderRelated
	{
		[ProtoMember(1)]
		public string Id { get; set; }

		[ProtoMember(2)]
		public WhoCancel Who { get; set; }

		[ProtoMember(4)]
		public override string Symbol { get; set; }
		[ProtoMember(5)]
		public Guid SegmentId { get; set; }

		[ProtoMember(6)]
		public string TraderId { get; set; }

		//for TIF send original order for original market
		public Order OriginalOrder { get; set; }
		/// <summary>
		/// The output includes OriginalOrder. That property has no ProtoMember attribute, so it is
		/// left out of the protobuf encoding and is null on a deserialized instance.
		/// </summary>
		public override string ToString() { return $"ID: {Id}, who: {Who}, Symbol: {Symbol}, SegmentId: {SegmentId}, TraderId: {TraderId}, OriginalOrder: {OriginalOrder}"; }
	}
}
