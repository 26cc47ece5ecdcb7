/*
 * Protobuf-serialized bus message that reports a trader's risk status for one segment and market.
 */
using Jalvivex.Common.Domain;
using Jalvivex.Config.Enums;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Bus;
using ProtoBuf;

namespace Jalvivex.Risks.TraderState
{
	[ProtoBufMessage(MessageType.RiskStatusChanged)]
	[ProtoContract]
	[BusOptional]
	public class RiskStatusChanged : ISegmentMarketAndTraderRelated
	{
		[ProtoMember(1)]
		public string TraderId { get; set; }

		[ProtoMember(3)]
		public TraderRiskStatus RiskStatus { get; set; }

		[ProtoMember(4)]
		public Guid SegmentId { get; set; }
		[ProtoMember(5)]
		public MajorMarkets Market { get; set; }
		public override string ToString()
		{
			// Prints the combined value built by CreateSegmentMarketAndLogin, then the status.
			return $"SegmentMarketAndLogin: [{this.CreateSegmentMarketAndLogin()}], RiskStatus: {RiskStatus}";
		}
	}
}
