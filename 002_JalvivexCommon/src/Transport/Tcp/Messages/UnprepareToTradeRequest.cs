/*
 * Request for one symbol, built the same way as PrepareToTradeRequest but answered with
 * UnprepareToTradeResponse. The private constructor assigns a new random RequestId. The public
 * constructor chains to it and then sets the symbol. Both factory methods copy that id into the
 * response, so the reply can be matched to its request.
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
    [ProtoBufMessage(MessageType.UnprepareToTradeRequest)]
    public class UnprepareToTradeRequest : BaseSymbolRelatedMessage, IRequestMessage
    {
        #region implementation of IRequestMessage

        /// <inheritdoc />
        [ProtoMember(1)]
        public Guid RequestId { get; set; }

        #endregion

        #region implementation of ISymbolRelatedMessage

        /// <inheritdoc />
        [ProtoMember(2)]
        public sealed override string Symbol { get; set; }

        #endregion

        /// <summary>
        /// Private, so outside code can only create a request with a ticker. The id is assigned
        /// here, so each construction path gets one.
        /// </summary>
        private UnprepareToTradeRequest()
        {
            RequestId = Guid.NewGuid();
        }

        public UnprepareToTradeRequest(string ticker) : this()
        {
            Symbol = ticker;
        }

        public override string ToString()
        {
            return $"Symbol: {Symbol}, RequestId:{RequestId}";
        }

        /// <summary>
        /// The description is optional, and ResultType marks success.
        /// </summary>
        public UnprepareToTradeResponse ReturnSuccessfulResponse(LocalizedString description = null) => new UnprepareToTradeResponse
        {
            ResultType = RequestResultType.Succeded,
            RequestId = RequestId,
            ResultDescription = description
        };

        /// <summary>
        /// Identical to the success factory, except that ResultType is Failed.
        /// </summary>
        public UnprepareToTradeResponse ReturnFailedResponse(LocalizedString description = null) => new UnprepareToTradeResponse
        {
            ResultType = RequestResultType.Failed,
            RequestId = RequestId,
            ResultDescription = description
        };
    }
}
