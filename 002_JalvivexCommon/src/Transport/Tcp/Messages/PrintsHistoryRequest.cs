/*
 * Requests the market prints of one symbol, with a RequestId and a UserChannel string as protobuf
 * fields 1 to 3.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;
using System;
using Jalvivex.Common.Domain;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    /// <inheritdoc />
    [ProtoContract]
    [ProtoBufMessage(MessageType.HistoryRequest)]
    public class PrintsHistoryRequest : BaseSymbolRelatedMessage
    {
        [ProtoMember(1)]
        public override string Symbol { get; set; }

        /// <summary>
        /// Has a public setter and no constructor fills it, so the caller must assign the id,
        /// unlike the request types that generate their own.
        /// </summary>
        [ProtoMember(2)]
        public Guid RequestId { get; set; }

        [ProtoMember(3)]
        public string UserChannel { get; set; }

        /// <summary>
        /// Uses nameof, so renamed properties keep matching labels in the text.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(Symbol)}: {Symbol}, {nameof(RequestId)}: {RequestId}, {nameof(UserChannel)}: {UserChannel}";
        }
    }
}
