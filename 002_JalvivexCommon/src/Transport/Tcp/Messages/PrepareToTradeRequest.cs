/*
 * Requests preparation to trade one symbol, sent as a protobuf message with a fresh correlation
 * id. The parameterless constructor creates that id, and the public constructor chains to it. Both
 * response factories copy the id into a PrepareToTradeResponse, so the reply can be matched to
 * this request.
 */
using System;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    /// <inheritdoc cref="BaseSymbolRelatedMessage" />
    /// <inheritdoc cref="IRequestMessage" />
    [ProtoContract]
    [ProtoBufMessage(MessageType.PrepareToTradeRequest)]
    public class PrepareToTradeRequest : BaseSymbolRelatedMessage, IRequestMessage
    {
        [ProtoMember(1)]
        public Guid RequestId { get; private set; }

        [ProtoMember(2)]
        public sealed override string Symbol { get; set; }

        /// <summary>
        /// Private, so outside code must go through the ticker constructor. Every instance built
        /// through it starts with a new random Guid.
        /// </summary>
        private PrepareToTradeRequest()
        {
            RequestId = Guid.NewGuid();
        }

        public PrepareToTradeRequest(string ticker) : this()
        {
            Symbol = ticker;
        }

        public override string ToString()
        {
            return $"Symbol: {Symbol}, RequestId:{RequestId}";
        }

        /// <summary>
        /// The two factories differ only in ResultType. The description is optional and may stay
        /// null.
        /// </summary>
        public PrepareToTradeResponse ReturnSuccessfulResponse(LocalizedString description = null)
            => new PrepareToTradeResponse
            {
                ResultType = RequestResultType.Succeded,
                RequestId = RequestId,
                ResultDescription = description
            };

        public PrepareToTradeResponse ReturnFailedResponse(LocalizedString description = null)
            => new PrepareToTradeResponse
            {
                ResultType = RequestResultType.Failed,
                RequestId = RequestId,
                ResultDescription = description
            };
    }
}
