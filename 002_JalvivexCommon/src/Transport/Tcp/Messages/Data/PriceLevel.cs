/*
 * Protobuf price level with price, hit count, side and CentsFromExtr; Time has no ProtoMember and
 * is not serialized.
 */
using System;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
    [ProtoContract]
    public class PriceLevel
    {
        [ProtoMember(1)]
        public double Price { get; set; }

        [ProtoMember(2)]
        public int Hits { get; set; }

        [ProtoMember(3)]
        public RS Side { get; set; }

        [ProtoMember(4)]
        public double CentsFromExtr { get; set; }
        
        public TimeSpan Time { get; set; }
    }
}
