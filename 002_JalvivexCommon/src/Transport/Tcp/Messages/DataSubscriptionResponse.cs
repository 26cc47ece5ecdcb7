/*
 * Adds no members of its own: its fields come from StandardResponseMessage, which it includes
 * through the IncludeBaseClass attribute.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoBufMessage(MessageType.DataSubscriptionResponse)]
	[ProtoContract]
    [IncludeBaseClass(10019)]
    public class DataSubscriptionResponse : StandardResponseMessage
	{
    }
}
