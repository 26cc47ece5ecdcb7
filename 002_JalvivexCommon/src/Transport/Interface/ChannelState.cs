namespace Jalvivex.Common.Transport.Interface
{
    /// <summary>
    /// Перечисление состояний подключения
    /// </summary>
    public enum ChannelState
    {
        /// <summary>
        /// В отключении
        /// </summary>
		Disconnected,
        /// <summary>
        /// Отключение
        /// </summary>
        Disconnecting,
        /// <summary>
        /// Подключение
        /// </summary>
        Connecting,
        /// <summary>
        /// Подключен
        /// </summary>
        Connected
    }
}
