/*
 * Chat request to join a room; it adds no fields to its base.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Messaging.Chat.Requests
{
	[ProtoContract]
	[IncludeBaseClass(10010)]
	public class JoinRoom : BaseChatRelatedRequestMessage
	{
	}
}
