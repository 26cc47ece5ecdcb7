namespace Jalvivex.Common.Transport.Interface.Util
{
    /// <summary>
    /// Поведение при переполнении очереди отправки
    /// </summary>
	public enum SendQueueOverflowBehavior
    {
        /// <summary>
        /// Игнорировать
        /// </summary>
		Ignore,
        /// <summary>
        /// Отбрасывать
        /// </summary>
        DiscardSilently,
        /// <summary>
        /// Выбросить исключение
        /// </summary>
        DiscardException,
        /// <summary>
        /// Удалять старые сообщения
        /// </summary>
        RetireOldMessages,
        /// <summary>
        /// Очистить очередь
        /// </summary>
        ClearQueue,
        /// <summary>
        /// Закрыть соединение
        /// </summary>
        CloseSocket
    }
}
