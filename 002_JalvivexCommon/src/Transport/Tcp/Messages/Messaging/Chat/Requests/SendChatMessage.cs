/*
 * Chat request that sends a text message, adding the text to the base room id and login fields.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Messaging.Chat.Requests
{
	[ProtoContract]
	[IncludeBaseClass(10013)]
	public class SendChatMessage : BaseChatRelatedRequestMessage
	{
		[ProtoMember(1)] public string Message { get; set; }
	}
}
