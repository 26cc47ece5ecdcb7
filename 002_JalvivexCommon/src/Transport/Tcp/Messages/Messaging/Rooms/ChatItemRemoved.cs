/*
 * Chat update for a removed item; it carries only the base room id and login.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Messaging.Rooms
{
	[ProtoContract]
	[IncludeBaseClass(10017)]
	public class ChatItemRemoved : BaseChatRelatedMessage
	{
	}
}
