/*
 * The base serializer with useBigEndian left false, so the two-byte id used with a convertor is
 * written and read in host byte order. Container framing is unaffected.
 */
namespace Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf
{
    using System.Reflection;

    public class ProtoBufLittleEndianSerializer<TMessageType> : BaseProtoBufSerializer<TMessageType>, IProtoBufLittleEndianSerializer
    {
        public ProtoBufLittleEndianSerializer(
            IMessageTypeConvertor<TMessageType> convertor = null,
            bool scanAll = true,
            string exportProtoPath = null,
            Assembly scanAssembly = null) :
            base(convertor, scanAll, exportProtoPath, scanAssembly)
        {
        }
    }
}
