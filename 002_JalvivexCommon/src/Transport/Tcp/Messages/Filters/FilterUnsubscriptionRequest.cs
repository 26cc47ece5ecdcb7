/*
 * Protobuf message that ends a filter subscription; it carries nothing but a request id, which is
 * also all that ToString prints.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Filters
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.FilterUnsubscriptionRequest)]
	public class FilterUnsubscriptionRequest
	{
		[ProtoMember(1)]
		public Guid RequestId { get; set; }
		
		public override string ToString()
		{
			return $"RequestId: {RequestId}";
		}
	}
}
