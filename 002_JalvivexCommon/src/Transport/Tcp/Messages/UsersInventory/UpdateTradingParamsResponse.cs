/*
 * Reports the outcome of a trading-parameters update. CreateFailed and CreateSucceded copy the
 * request id from the incoming request and set the result type, and only the failure case sets a
 * description.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.UsersInventory
{

	[ProtoContract]
	[ProtoBufMessage(MessageType.UpdateTradingParamsResponse)]
	public class UpdateTradingParamsResponse : IResponseMessage
	{
		[ProtoMember(1)]
		public Guid RequestId { get; private set; }

		[ProtoMember(2)]
		public RequestResultType ResultType { get; private set; }

		[ProtoMember(3)]
		public LocalizedString ResultDescription { get; private set; }

		public override string ToString()
		{
			return $"RequestId: {RequestId}, ResultType: {ResultType}, ResultDescription: {ResultDescription}";
		}

		/// <summary>
		/// A null incoming request throws NullReferenceException when its RequestId is read; a null
		/// description is accepted and stored as it is.
		/// </summary>
		public static UpdateTradingParamsResponse CreateFailed(UpdateTradingParamsRequest incoming, LocalizedString description)
		{
			return new UpdateTradingParamsResponse { ResultType = RequestResultType.Failed, ResultDescription = description, RequestId = incoming.RequestId };
		}

		public static UpdateTradingParamsResponse CreateSucceded(UpdateTradingParamsRequest incoming)
		{
			return new UpdateTradingParamsResponse { ResultType = RequestResultType.Succeded, RequestId = incoming.RequestId };
		}
	}
}
