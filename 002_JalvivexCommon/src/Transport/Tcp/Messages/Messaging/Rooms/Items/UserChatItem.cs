/*
 * Protobuf user entry holding a login and that user's role as text.
 */
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Messaging.Rooms.Items
{
	[ProtoContract]
	public class UserChatItem
	{
		[ProtoMember(1)] public string UserLogin { get; set; }

		[ProtoMember(2)] public string UserRole { get; set; }
	}
}
