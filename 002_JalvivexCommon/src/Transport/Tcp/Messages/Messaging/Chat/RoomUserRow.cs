/*
 * Protobuf row describing one user in a room: login, online status and role.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Messaging.Chat
{
	[ProtoContract]
	public class RoomUserRow
	{
		[ProtoMember(1)] public string UserLogin { get; set; }
		[ProtoMember(2)] public UserOnlineStatus Status { get; set; }
		[ProtoMember(3)] public UserRole Role { get; set; }
	}
}
