namespace Jalvivex.Common.Transport.Interface
{
    /// <summary>
    /// Состояние менеджера каналов
    /// </summary>
	public enum ChannelManagerState
    {
        /// <summary>
        /// Отключен
        /// </summary>
		Disconnected,
        /// <summary>
        /// Manager is stopping and is on its way to Disconnected.
        /// </summary>
        ShuttingDown,
        /// <summary>
        /// Manager is starting up and is not yet accepting connections.
        /// </summary>
        StartingUp,
        /// <summary>
        /// Manager is accepting incoming connections.
        /// </summary>
        Listening
    }
}
