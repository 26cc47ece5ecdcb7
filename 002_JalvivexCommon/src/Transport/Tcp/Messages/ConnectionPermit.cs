/*
 * Empty protobuf message with no fields; only its message type is sent.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoBufMessage(MessageType.ConnectionPermit)]
    [ProtoContract]
    public class ConnectionPermit 
	{}
}
