/*
 * Protobuf list of the available chat items, each holding either a user entry or a room entry.
 */
using System.Collections.Generic;
using Jalvivex.Common.Transport.Tcp.Messages.Messaging.Rooms.Items;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Messaging.Rooms
{
	[ProtoContract]
	public class ChatList
	{
		[ProtoMember(1)] public IList<AvailableChatItem> Chats { get; set; }
	}
}
