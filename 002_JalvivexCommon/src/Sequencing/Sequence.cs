namespace Jalvivex.Common.Sequencing
{
    /// <summary>
	/// Имена последовательностей
	/// </summary>
	public static class Sequence
    {
        /// <summary>
        /// Предварительная инициализация приемника соединений
        /// </summary>
		public const string ConnectionAcceptorPreinit = "Connection acceptor preinit";
        /// <summary>
        /// Предварительная инициализация коннектора к серверу SM
        /// </summary>
        public const string ServerManagerConnectorPreinit = "SM connector preinit";
        /// <summary>
        /// Предварительная инициализация коннекторов исполнения ES и STS
        /// </summary>
        public const string ExecutionServerConnectorAndStsPreinit = "ES ExeConnectors and STS preinit";
        /// <summary>
        /// Предварительная инициализация коннектора к серверу данных
        /// </summary>
        public const string DataServerConnectorPreinit = "DS connector preinit";
        /// <summary>
        /// Предварительная инициализация коннектора к серверу истории
        /// </summary>
        public const string HistoryServerConnectorPreinit = "HS connector preinit";

    }
}
