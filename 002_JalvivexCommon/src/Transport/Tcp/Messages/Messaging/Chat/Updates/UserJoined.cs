/*
 * Chat update announcing that a user joined, giving the newcomer's login, online status and role.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Messaging.Chat.Updates
{
	[ProtoContract]
	[IncludeBaseClass(10015)]
	public class UserJoined : BaseChatRelatedMessage
	{
		[ProtoMember(1)] public RoomUserRow UserInfo { get; set; }
	}
}
