/*
 * MarketLevel1SnapshotRequest is a bus message that asks for level-1 snapshots for one market,
 * identified by a string RequestId.
 */
using ProtoBuf;
using Jalvivex.Config.Enums;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.MarketLevel1SnapshotRequest)]
	public class MarketLevel1SnapshotRequest
	{
		[ProtoMember(1)]
		public string RequestId { get; set; }

		[ProtoMember(2)]
		public MajorMarkets Market { get; set; }
	}
}
