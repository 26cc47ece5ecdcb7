namespace Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf
{
    /// <summary>
    /// Протобаф сериализатор
    /// </summary>
	public interface IProtoBufSerializer
    {
        /// <summary>
        /// Сериализует сообщение
        /// </summary>
        byte[] Serialize(object message);

        /// <summary>
        /// Десериализует сообщение
        /// </summary>
        object Deserialize(byte[] message);
    }
}
