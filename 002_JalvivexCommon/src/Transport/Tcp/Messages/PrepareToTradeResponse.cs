/*
 * Typed reply to PrepareToTradeRequest that adds no fields. It reuses the id, result and
 * description of StandardResponseMessage.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoContract]
    [ProtoBufMessage(MessageType.PrepareToTradeResponse)]
    [IncludeBaseClass(10020)]
    public class PrepareToTradeResponse : StandardResponseMessage
    {
    }
}
