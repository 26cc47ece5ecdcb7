/*
 * Protobuf message pairing a symbol with its BorrowState. Symbol overrides the base member so that
 * it carries ProtoMember 1 in this contract.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoBufMessage(MessageType.ExecutionQuoteInfo)]
    [ProtoContract]
    public class ExecutionQuoteInfo : BaseSymbolRelatedMessage
    {
        [ProtoMember(1)]
        public override string Symbol { get; set; }

        [ProtoMember(2)]
        public BorrowState BorrowState { get; set;}
    }
}
