/*
 * Protobuf price and volume bounds, from MinPrice to MaxPrice and from MinVolume to MaxVolume,
 * embedded in settings such as BigSizeSettings.
 */
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
    [ProtoContract]
    public class BaseFilterSettings
    {
        [ProtoMember(1)]
        public double MinPrice { get; set; }
        [ProtoMember(2)]
        public double MaxPrice { get; set; }

        [ProtoMember(3)]
        public long MinVolume { get; set; }

        [ProtoMember(4)]
        public long MaxVolume { get; set; }
    }
}
