/*
 * Protobuf notice that one chat item, either a user or a room, was added.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Messaging.Rooms.Items;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Messaging.Rooms
{
	[ProtoContract]
	public class ChatItemAdded
	{
		[ProtoMember(1)] public AvailableChatItem Item { get; set; }
	}
}
