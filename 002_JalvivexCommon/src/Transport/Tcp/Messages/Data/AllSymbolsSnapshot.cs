/*
 * Protobuf message that carries a market's AllSymbols snapshot and its Hash, with no request id,
 * unlike AllSymbolsResponse.
 */
using System;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Config.Enums;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data {
    [ProtoContract]
    [ProtoBufMessage(MessageType.AllSymbolsSnapshot)]
    [PackableMessage]
    public class AllSymbolsSnapshot : IAllSymbolsSnapshot, IMarketRelated {
        [ProtoMember(1)]
        public AllSymbols Snapshot { get; set; }
        /// <summary>
        /// The tags differ from AllSymbolsResponse (Hash is 2 here and 5 there), so the two wire
        /// layouts do not match.
        /// </summary>
        [ProtoMember(2)]
        public Int32 Hash { get; set; }
        [ProtoMember(3)]
        public MajorMarkets Market { get; set; }
    }
}
