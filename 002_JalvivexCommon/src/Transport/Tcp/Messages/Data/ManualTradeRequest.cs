/*
 * ManualTradeRequest is a bus request that describes an executed trade by side, destination,
 * quantity and price for a trader and segment. Each instance is assigned its own RequestId when it
 * is constructed. The fallback increment and step price travel alongside the trade data.
 */
using ProtoBuf;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using System;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.ManualTrade)]
	public class ManualTradeRequest : BaseSymbolRelatedMessage, ICloneable, IRequestMessage
	{
		/// <summary>
		/// A fresh RequestId is generated on construction; on deserialization any RequestId present
		/// in the payload replaces it.
		/// </summary>
		public ManualTradeRequest()
		{
			RequestId = Guid.NewGuid();
		}

		[ProtoMember(1)]
		public override string Symbol { get; set; }

		[ProtoMember(2)]
		public Side Side { get; set; }

		[ProtoMember(3)]
		public string Destination { get; set; }

		[ProtoMember(4)]
		public long ExecutedQty { get; set; }

		[ProtoMember(5)]
		public double ExecutedPrice { get; set; }

		[ProtoMember(6)]
		public string TraderId { get; set; }

		[ProtoMember(7)]
		public Guid SegmentId { get; set; }

		/// <summary>
		/// Because this is a Guid, a request created through the constructor never carries an empty
		/// id unless one is assigned explicitly.
		/// </summary>
		[ProtoMember(8)]
		public Guid RequestId { get; set; }

		[ProtoMember(9)]
		public double FallbackPriceIncrement { get; set; }

		[ProtoMember(10)]
		public double FallbackStepPrice { get; set; }

		/// <summary>
		/// Shallow copy that keeps the same RequestId as the original.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}

		public override string ToString()
		{
			return string.Format("Symbol: {0}, Side: {1}, Destination: {2}, ExecutedQty: {3}, ExecutedPrice: {4}, TraderId: {5}, SegmentId: {6}, RequestId: {7}, FallbackPriceIncrement: {8}, FallbackStepPrice: {9}", Symbol, Side, Destination, ExecutedQty, ExecutedPrice, TraderId, SegmentId, RequestId, FallbackPriceIncrement, FallbackStepPrice);
		}
	}
}
