/*
 * NHNLsettings is a bus message holding bounds on price and volume plus a minimum cents value,
 * with no logic of its own.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.NHNLsettings)]
	public class NHNLsettings
	{
		[ProtoMember(1)]
		public double MinPrice { get; set; }

		[ProtoMember(2)]
		public double MaxPrice { get; set; }

		[ProtoMember(3)]
		public long MinVolume { get; set; }

		[ProtoMember(4)]
		public long MaxVolume { get; set; }

		[ProtoMember(5)]
		public long MinCents { get; set; }
	}
}
