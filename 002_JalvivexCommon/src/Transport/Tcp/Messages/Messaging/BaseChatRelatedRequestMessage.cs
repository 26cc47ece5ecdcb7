/*
 * Base for chat requests that adds an optional room id and a user login to the fields of
 * BaseRequestMessage.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Messaging
{
	[ProtoContract]
	[IncludeBaseClass(10018)]
	public class BaseChatRelatedRequestMessage : BaseRequestMessage, IChatRelatedMessage
	{
		[ProtoMember(1)] public Guid? RoomId { get; set; }

		[ProtoMember(2)] public string UserLogin { get; set; }
	}
}
