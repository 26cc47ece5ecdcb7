namespace Jalvivex.Common.Transport.Tcp.Messages
{
    /// <summary>
    /// Интерфейс, служащий для хранения сообщений в виде массива байтов
    /// </summary>
	public interface ISerializedMessageContainer
    {
        /// <summary>
        /// Сообщение в виде массива байтов
        /// </summary>
		byte[] Serialized { get; set; }
    }
}
