/*
 * Protobuf request for the symbol list of one market. It carries a RequestId and a CurrentHash
 * value alongside the market.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Config.Enums;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data {
    [ProtoContract]
    [ProtoBufMessage(MessageType.AllSymbolsRequest)]
    public class AllSymbolsRequest : IRequestMessage {
        public AllSymbolsRequest() {
            // Each new instance gets its own Guid here. The public setter can still replace it.
            RequestId = Guid.NewGuid();
        }

        [ProtoMember(1)]
        public Guid RequestId { get; set; }

        [ProtoMember(2)]
        public MajorMarkets Market { get; set; }
        
        [ProtoMember(3)]
        public Int32 CurrentHash { get; set; }
        
    }
}
