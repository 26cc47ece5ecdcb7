/*
 * Chat update announcing that a user left, naming the departing user only by login.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Messaging.Chat.Updates
{
	[ProtoContract]
	[IncludeBaseClass(10016)]
	public class UserLeft : BaseChatRelatedMessage
	{
		[ProtoMember(1)] public string QuittingUserLogin { get; set; }
	}
}
