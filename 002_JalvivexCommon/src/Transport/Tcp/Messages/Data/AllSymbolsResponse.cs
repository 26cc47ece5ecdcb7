/*
 * Protobuf response that answers a request by its RequestId and reports a result type and a
 * localized description. It carries a market's AllSymbols snapshot with a Hash, the same trio that
 * AllSymbolsSnapshot holds, and it implements the same two interfaces.
 */
using System;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data {
    [ProtoContract]
    [ProtoBufMessage(MessageType.AllSymbolsResponse)]
    [PackableMessage]
    public class AllSymbolsResponse : IResponseMessage, IAllSymbolsSnapshot, IMarketRelated {
        /// <summary>
        /// Nothing here generates this id, unlike the request's constructor, so the sender must set
        /// it.
        /// </summary>
        [ProtoMember(1)]
        public Guid RequestId { get; set; }

        [ProtoMember(2)]
        public RequestResultType ResultType { get; set; }
        [ProtoMember(3)]
        public LocalizedString ResultDescription { get; set; }
        
        [ProtoMember(4)]
        public AllSymbols Snapshot { get; set; }
        [ProtoMember(5)]
        public Int32 Hash { get; set; }
        [ProtoMember(6)]
        public MajorMarkets Market { get; set; }
    }

}
