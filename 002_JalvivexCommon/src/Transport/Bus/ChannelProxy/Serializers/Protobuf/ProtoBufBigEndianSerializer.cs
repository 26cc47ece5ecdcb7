/*
 * The base serializer with useBigEndian fixed to true, so the two-byte id used with a convertor is
 * byte-swapped on both write and read. Container framing is unaffected.
 */
namespace Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf
{
    using System.Reflection;

    public class ProtoBufBigEndianSerializer<TMessageType> : BaseProtoBufSerializer<TMessageType>, IProtoBufBigEndianSerializer
    {
        public ProtoBufBigEndianSerializer(
            IMessageTypeConvertor<TMessageType> convertor = null,
            bool scanAll = true,
            string exportProtoPath = null,
            Assembly scanAssembly = null) :
            base(convertor, scanAll, exportProtoPath, scanAssembly, true)
        {
        }
    }
}
