/*
 * One entry in an L2QuoteUpdateCache batch: a half-quote for the bid or ask side at a book index.
 * It has no symbol or feed of its own; the containing cache supplies them.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Config.Enums;
using ProtoBuf;
using System;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
    [ProtoContract]
    public class L2QuoteUpdatePart : ICloneable, IL2QuoteUpdateLine
    {
        [ProtoMember(1)]
        public PriceSizeTime HalfQuote { get; set; }

        [ProtoMember(2)]
        public Boolean IsBid { get; set; }

        [ProtoMember(3)]
        public Int32 Index { get; set; }

        /// <summary>
        /// Shallow copy: HalfQuote stays shared with the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
