/*
 * Response to a room join that extends the standard response with two lists: the room's users and
 * its message history.
 */
using System.Collections.Generic;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Messaging.Chat.Requests
{
	[ProtoContract]
	[IncludeBaseClass(10011)]
	public class JoinRoomResponse : StandardResponseMessage
	{
		[ProtoMember(1)] public List<RoomUserRow> Users { get; set; }
		[ProtoMember(2)] public List<IncomingMessageData> MessageHistory { get; set; }
	}
}
