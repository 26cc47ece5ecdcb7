/*
 * Protobuf message with a single boolean field, Uploaded.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoBufMessage(MessageType.InitialDataBrackets)]
	[ProtoContract]
	public class InitialDataBrackets
	{
		[ProtoMember(1)]
		public bool Uploaded { get; set; }
	}
}
