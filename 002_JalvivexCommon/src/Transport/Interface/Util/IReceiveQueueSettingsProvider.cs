namespace Jalvivex.Common.Transport.Interface.Util
{
    /// <summary>
	/// Настройки очереди приема
	/// </summary>
	public interface IReceiveQueueSettingsProvider
    {
        /// <summary>
        /// Максимальная длина очереди приема
        /// </summary>
		int MaxReceiveQueueLength { get; set; }

        /// <summary>
        /// Максимальная длина входящего сообщения
        /// </summary>
        long MaxIncomingMessageLength { get; set; }

        /// <summary>
        /// Поведение при переполнении очереди приема
        /// </summary>
        ReceiveQueueOverflowBehavior ReceiveQueueOverflowBehavior { get; set; }
    }
}
