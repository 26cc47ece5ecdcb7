namespace Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf
{
    /// <summary>
    /// Конвертер типов сообщений
    /// </summary>
	public interface IMessageTypeConvertor<TMessageType>
    {
        /// <summary>
        /// Преобразует числовое значение в тип сообщения
        /// </summary>
        TMessageType Parse(short value);
        /// <summary>
        /// Преобразует тип сообщения в числовое значение
        /// </summary>
        short Format(TMessageType value);
    }
}
