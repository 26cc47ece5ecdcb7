/*
 * LinkerMessage is a bus message registered under MessageType.LinkerMessage that carries a symbol
 * together with an integer group number, with no behavior of its own.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.LinkerMessage)]
	public class LinkerMessage
	{
		[ProtoMember(1)]
		public int Group { get; set; }

		[ProtoMember(2)]
		public string Symbol { get; set; }
	}
}
