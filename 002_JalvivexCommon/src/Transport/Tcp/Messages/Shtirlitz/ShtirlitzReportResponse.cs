/*
 * Protobuf response carrying only the standard response fields: the id of the request it answers,
 * a result type and a localized description.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Shtirlitz
{
	[ProtoBufMessage(MessageType.ShtirlitzReportResponse)]
	[ProtoContract]
	public class ShtirlitzReportResponse : IResponseMessage
	{
		[ProtoMember(1)]
		public Guid RequestId { get; set; }

		[ProtoMember(2)]
		public RequestResultType ResultType { get; set; }

		[ProtoMember(3)]
		public LocalizedString ResultDescription { get; set; }
	}
}
