namespace Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf
{
    /// <summary>
    /// Serializer for channels whose message type id is written in big-endian byte order.
    /// </summary>
    public interface IProtoBufBigEndianSerializer : IProtoBufSerializer
    {
    }
}
