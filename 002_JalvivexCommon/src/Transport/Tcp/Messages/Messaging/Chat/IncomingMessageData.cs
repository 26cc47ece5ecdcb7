/*
 * Protobuf record of one chat message: its author, the time with offset, and the text.
 */
using System;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Messaging.Chat
{
	[ProtoContract]
	public class IncomingMessageData
	{
		[ProtoMember(1)] public string Author { get; set; }
		[ProtoMember(2)] public DateTimeOffset Time { get; set; }
		[ProtoMember(3)] public string Message { get; set; }
	}
}
