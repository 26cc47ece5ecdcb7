/*
 * Protobuf record of one large size seen for a symbol, with its RS side and a FromExtr value.
 */
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
    [ProtoContract]
    public class BigSize
    {
        [ProtoMember(1)]
        public string Symbol { get; set; }

        [ProtoMember(2)]
        public long Size { get; set; }

        [ProtoMember(3)]
        public double FromExtr { get; set; }
        [ProtoMember(4)]
        public RS Side { get; set; }
    }
}
