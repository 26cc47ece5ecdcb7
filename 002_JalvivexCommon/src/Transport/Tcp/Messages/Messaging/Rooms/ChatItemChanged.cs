/*
 * Protobuf notice carrying the new state of one chat item after it changed.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Messaging.Rooms.Items;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Messaging.Rooms
{
	[ProtoContract]
	public class ChatItemChanged
	{
		[ProtoMember(1)] public AvailableChatItem UpdatedItem { get; set; }
	}
}
