namespace Jalvivex.Common.Transport.Interface.Util
{
    /// <summary>
    /// Поведение при переполнении очереди приема
    /// </summary>
    public enum ReceiveQueueOverflowBehavior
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
