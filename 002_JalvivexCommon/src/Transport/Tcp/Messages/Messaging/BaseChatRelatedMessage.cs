/*
 * Abstract protobuf base for chat updates; it gives each update an optional room id and a user
 * login.
 */
using System;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Messaging
{
	[ProtoContract]
	public abstract class BaseChatRelatedMessage : IChatRelatedMessage
	{
		[ProtoMember(1)] public Guid? RoomId { get; set; }

		[ProtoMember(2)] public string UserLogin { get; set; }
	}
}
