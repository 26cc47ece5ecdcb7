namespace Jalvivex.Common.Transport.Interface.Util
{
    /// <summary>
	/// Интерфейс настройки отправки сообщений в очередь для основного буфера
	/// </summary>
	public interface ISendQueueSettingsProvider
    {
        /// <summary>
        /// Максимальная длина очереди отправки
        /// </summary>
        int MaxSendQueueLength { get; set; }

        /// <summary>
        /// Поведение при переполнении очереди отправки
        /// </summary>
        SendQueueOverflowBehavior SendQueueOverflowBehavior { get; set; }
    }
}
