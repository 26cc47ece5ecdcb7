/*
 * Protobuf request for a report; it carries only a request id, and the constructor gives each new
 * instance a random one.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;


namespace Jalvivex.Common.Transport.Tcp.Messages.Shtirlitz
{
	[ProtoBufMessage(MessageType.ShtirlitzReportRequest)]
	[ProtoContract]
	public class ShtirlitzReportRequest : IRequestMessage
	{
		public ShtirlitzReportRequest()
		{
			RequestId= Guid.NewGuid();
		}

		[ProtoMember(1)]
		public Guid RequestId { get; set; }
	}
}
