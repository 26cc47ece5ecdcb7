/*
 * Protobuf settings that pair a BigSize value and a FromExtr value with the shared price and
 * volume bounds.
 */
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
    [ProtoContract]
    public class BigSizeSettings
    {
        [ProtoMember(1)]
        public long BigSize { get; set; }

        [ProtoMember(2)]
        public BaseFilterSettings BaseSettings { get; set; }

        [ProtoMember(3)]
        public double FromExtr { get; set; }
    }
}
