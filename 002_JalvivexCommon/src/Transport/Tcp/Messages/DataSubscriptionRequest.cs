/*
 * Protobuf request to change a subscription to one data type for one symbol, with helpers that
 * build the matching reply. The constructor assigns a new RequestId. Each helper copies that id
 * into a DataSubscriptionResponse so the reply can be paired with this request.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoBufMessage(MessageType.DataSubscriptionRequest)]
    [ProtoContract]
    public class DataSubscriptionRequest : BaseSymbolRelatedMessage, IRequestMessage
    {
        [ProtoMember(1)]
        public override string Symbol { get; set; }
        [ProtoMember(2)]
        public bool Subscribe { get; set; }
        [ProtoMember(3)]
        public DataTypes DataType { get; set; }

        [ProtoMember(4)]
        public Guid RequestId { get; set; }


        public DataSubscriptionRequest()
        {
            RequestId = Guid.NewGuid();
        }

        public override string ToString() { return $"Symbol: {Symbol}, Subscribe: {Subscribe}, DataType: {DataType}, RequestId:{RequestId}"; }

        /// <summary>
        /// The two helpers differ only in ResultType. The description defaults to null, so a
        /// success or failure may carry no explanation.
        /// </summary>
        public DataSubscriptionResponse ReturnSuccessfulResponse(LocalizedString description = null)
        {
            return new DataSubscriptionResponse {ResultType = RequestResultType.Succeded, RequestId = RequestId, ResultDescription = description};
        }

        public DataSubscriptionResponse ReturnFailedResponse(LocalizedString description = null)
        {
            return new DataSubscriptionResponse {ResultType = RequestResultType.Failed, RequestId = RequestId, ResultDescription = description};
        }
    }
}
