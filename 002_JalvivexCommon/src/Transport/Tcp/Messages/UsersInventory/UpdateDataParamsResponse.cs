/*
 * Reports whether a data-parameters update succeeded. Two factories copy the id from the incoming
 * request so the reply can be matched to it. The three properties have private setters and are
 * serialized under tags 1 to 3.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.UsersInventory
{
    [ProtoContract]
    [ProtoBufMessage(MessageType.UpdateDataParamsResponse)]
    public class UpdateDataParamsResponse : IResponseMessage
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
		/// Reads incoming.RequestId, so a null request throws NullReferenceException before any
		/// response exists.
		/// </summary>
		public static UpdateDataParamsResponse CreateFailed(UpdateDataParamsRequest incoming, LocalizedString description)
        {
            return new UpdateDataParamsResponse { ResultType = RequestResultType.Failed, ResultDescription = description, RequestId = incoming.RequestId };
        }

        public static UpdateDataParamsResponse CreateSucceded(UpdateDataParamsRequest incoming)
        {
            // ResultDescription stays null on success.
            return new UpdateDataParamsResponse { ResultType = RequestResultType.Succeded, RequestId = incoming.RequestId };
        }
    }
}
