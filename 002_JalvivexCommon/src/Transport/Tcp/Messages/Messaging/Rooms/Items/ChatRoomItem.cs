/*
 * Protobuf room entry holding the room's id and its topic; the topic is serialized under field
 * number 3.
 */
using System;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Messaging.Rooms.Items
{
	[ProtoContract]
	public class ChatRoomItem
	{
		[ProtoMember(1)] public Guid RoomId { get; set; }

		[ProtoMember(3)] public string Topic { get; set; }
	}
}
