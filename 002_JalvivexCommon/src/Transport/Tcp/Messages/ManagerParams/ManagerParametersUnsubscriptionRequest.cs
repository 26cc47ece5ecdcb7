/*
 * Protobuf request to stop a manager parameters subscription, naming the manager by login.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.ManagerParams
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.ManagerParametersUnsubscriptionRequest)]
	public class ManagerParametersUnsubscriptionRequest: IRequestMessage
	{
		public ManagerParametersUnsubscriptionRequest()
		{
			// Each instance starts with a new random request id, which a received field 1 replaces
			// when the message is read back.
			RequestId= Guid.NewGuid();
		}

		[ProtoMember(1)]
		public Guid RequestId { get; set; }

		[ProtoMember(2)]
		public string ManagerLogin { get; set; }

		public override string ToString()
		{
			return $"RequestId: {RequestId}, ManagerLogin: {ManagerLogin}";
		}
	}
}
