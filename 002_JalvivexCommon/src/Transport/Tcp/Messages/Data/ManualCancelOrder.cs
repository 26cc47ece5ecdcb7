/*
 * ManualCancelOrder is a bus message that names one order by OrderId for a given trader, segment
 * and symbol. It implements the segment, market and trader interfaces so that routing code can
 * treat it like other trader-scoped messages.
 */
using ProtoBuf;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using System;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.ManualCancelOrder)]
	public class ManualCancelOrder : BaseSymbolRelatedMessage, ISegmentMarketAndTraderRelated, ISegmentRelated, IMarketAndTraderRelated, IMarketRelated, ITraderRelated, ICloneable
	{
		[ProtoMember(1)]
		public string OrderId { get; set; }

		[ProtoMember(2)]
		public string TraderId { get; set; }

		[ProtoMember(3)]
		public Guid SegmentId { get; set; }

		/// <summary>
		/// Overriding Symbol here gives it its own protobuf field number, so the symbol is carried
		/// in this message's payload.
		/// </summary>
		[ProtoMember(4)]
		public override string Symbol { get; set; }

		/// <summary>
		/// Shallow copy; all members are strings, a Guid or inherited values.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}

		public override string ToString()
		{
			return $"[TraderId: {TraderId}, SegmentId: {SegmentId}, Symbol: {Symbol}, OrderId: {OrderId}]";
		}
	}
}
