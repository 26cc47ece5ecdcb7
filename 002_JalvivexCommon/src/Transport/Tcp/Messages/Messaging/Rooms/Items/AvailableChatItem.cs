/*
 * One chat list entry; IsUser is true whenever UserItem is set, no matter what ChatRoom holds.
 */
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Messaging.Rooms.Items
{
	[ProtoContract]
	public class AvailableChatItem
	{
		public bool IsUser => UserItem != null;

		[ProtoMember(1)] public UserChatItem UserItem { get; set; }

		[ProtoMember(2)] public ChatRoomItem ChatRoom { get; set; }
	}
}
