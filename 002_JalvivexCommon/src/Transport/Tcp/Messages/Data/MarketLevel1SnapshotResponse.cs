/*
 * MarketLevel1SnapshotResponse is a bus message that carries a string RequestId, a list of
 * Level1Quote snapshots and an IsCompleted flag.
 */
using ProtoBuf;
using System.Collections.Generic;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.MarketLevel1SnapshotResponse)]
	public class MarketLevel1SnapshotResponse
	{
		[ProtoMember(1)]
		public string RequestId { get; set; }

		[ProtoMember(2)]
		public List<Level1Quote> Snapshots { get; set; }

		[ProtoMember(3)]
		public bool IsCompleted { get; set; }

		/// <summary>
		/// A null Snapshots list is reported as a count of 0 instead of throwing.
		/// </summary>
		public override string ToString()
		{
			return $"Snapshots: {Snapshots?.Count ?? 0}, IsCompleted: {IsCompleted}, RequestId: {RequestId}";
		}
	}
}
