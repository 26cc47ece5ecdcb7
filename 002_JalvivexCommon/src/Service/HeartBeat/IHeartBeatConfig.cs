namespace Jalvivex.Common.Service.HeartBeat
{
    /// <summary>
    /// Интерфейс, описывающий таймаут истечения срока сообщения о подключении
    /// </summary>
	public interface IHeartBeatConfig
    {
        /// <summary>
        /// Таймаут истечения срока сообщения о подключении
        /// </summary>
		System.TimeSpan HeartbeatTimeout { get; }
    }
}
