/*
 * Protobuf reply matched to its request through RequestId, carrying a result type and an optional
 * localized description. All setters are public, so callers fill it in with an object initializer.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoBufMessage(MessageType.BlockIfNoActivityResponse)]
	[ProtoContract]
	public class BlockIfNoActivityResponse : IResponseMessage
	{
        [ProtoMember(1)]
        public Guid RequestId { get; set; }

		[ProtoMember(2)]
		public RequestResultType ResultType { get; set; }

		[ProtoMember(3)]
		public LocalizedString ResultDescription { get; set; }

		public override string ToString() { return $"RequestId: {RequestId}, ResultType: {ResultType}, ResultDescription: {ResultDescription}"; }
	}
}
