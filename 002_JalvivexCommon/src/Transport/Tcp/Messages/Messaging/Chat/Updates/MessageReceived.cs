/*
 * Chat update carrying one received message, alongside the base room id and login.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Messaging.Chat.Updates
{
	[ProtoContract]
	[IncludeBaseClass(10014)]
	public class MessageReceived : BaseChatRelatedMessage
	{
		[ProtoMember(1)] public IncomingMessageData Message { get; set; }
	}
}
