/*
 * Protobuf contract pairing a destination and a flag string with a numeric rate. It has no
 * ProtoBufMessage attribute.
 */
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoContract]
    public class LiquidityFlag
    {
        [ProtoMember(1)]
        public string Destination { get; set; }
        [ProtoMember(2)]
        public string Flag { get; set; }
        [ProtoMember(3)]
        public double Rate { get; set; }
    }
}
