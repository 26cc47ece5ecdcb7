/*
 * Typed reply to UnprepareToTradeRequest with no fields of its own. The id, result and description
 * come from StandardResponseMessage.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoContract]
    [ProtoBufMessage(MessageType.UnprepareToTradeResponse)]
    [IncludeBaseClass(10021)]
    public class UnprepareToTradeResponse : StandardResponseMessage
    {
    }
}
