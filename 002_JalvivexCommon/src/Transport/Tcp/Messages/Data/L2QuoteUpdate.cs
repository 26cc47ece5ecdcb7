/*
 * Represents a single level-2 change: one half-quote, on the bid or ask side per IsBid, at book
 * position Index, for a symbol and feed. It is sent as its own protobuf message type.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Config.Enums;
using ProtoBuf;
using System;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
    [ProtoBufMessage(MessageType.Level2Update)]
    [ProtoContract]
    public class L2QuoteUpdate : ICloneable, IL2QuoteUpdatePack, IL2QuoteUpdateLine
    {
        [ProtoMember(1)]
        public Exchange Feed { get; set; }

        [ProtoMember(2)]
        public PriceSizeTime HalfQuote { get; set; }

        [ProtoMember(3)]
        public Boolean IsBid { get; set; }

        [ProtoMember(4)]
        public Int32 Index { get; set; }

        [ProtoMember(5)]
        public String Symbol { get; set; }

        /// <summary>
        /// Shallow copy: HalfQuote is shared with the original.
        /// </summary>
        public Object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
