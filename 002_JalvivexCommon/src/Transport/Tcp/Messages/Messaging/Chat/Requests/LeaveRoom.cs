/*
 * Chat request to leave a room, carrying only the base room id and login.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Messaging.Chat.Requests
{
	[ProtoContract]
	[IncludeBaseClass(10012)]
	public class LeaveRoom : BaseChatRelatedRequestMessage
	{
	}
}
