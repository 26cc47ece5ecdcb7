/*
 * Reply carrying market prints for one symbol. It echoes the RequestId and UserChannel of the
 * request, so the reply can be routed back to the caller. The full constructor validates the print
 * list and marks the reply as succeeded. The symbol-only constructor also marks success but leaves
 * Prints, RequestId and UserChannel unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    /// <inheritdoc cref="BaseSymbolRelatedMessage" />
    [ProtoContract]
    [ProtoBufMessage(MessageType.HistoryResponse)]
    [PackableMessage]
    public class PrintsHistoryResponse : BaseSymbolRelatedMessage, IResponseMessage
    {
        [ProtoMember(1)]
        public List<MarketPrint> Prints { get; set; }

        [ProtoMember(2)]
        public override string Symbol { get; set; }

        [ProtoMember(3)]
        public Guid RequestId { get; set; }

        [ProtoMember(4)]
        public string UserChannel { get; set; }

        [ProtoMember(5)]
        public RequestResultType ResultType { get; set; }

        /// <summary>
        /// Has no ProtoMember attribute, so it is not written to the wire. None of the constructors
        /// set it.
        /// </summary>
        public LocalizedString ResultDescription { get; set; }

        protected PrintsHistoryResponse()
        {
        }

        public PrintsHistoryResponse(Guid requestId, string symbol, List<MarketPrint> prints, string userChannel)
        {
            if (prints == null)
                throw new ArgumentNullException(nameof(prints));

            // Rejects a list that holds any null entry, so consumers can read each print without a
            // null check. An empty list passes.
            if (prints.Any(p => p == null))
                throw new ArgumentException("Print can't be null", nameof(prints));

            RequestId = requestId;
            UserChannel = userChannel;
            Symbol = symbol;
            Prints = prints;
            ResultType = RequestResultType.Succeded;
        }

        /// <summary>
        /// Prints stays null here, so readers must handle a successful reply with no list.
        /// </summary>
        public PrintsHistoryResponse(string symbol)
        {
            Symbol = symbol;
            ResultType = RequestResultType.Succeded;
        }
    }
}
