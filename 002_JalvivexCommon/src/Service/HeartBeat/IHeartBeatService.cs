namespace Jalvivex.Common.Service.HeartBeat
{
    /// <summary>
    /// Интерфейс, описывающий действия с серверами
    /// </summary>
	public interface IHeartBeatService
    {
        /// <summary>
        /// Добавление сервера
        /// </summary>
		void AddServer(string serverChannel);

        /// <summary>
        /// Удаление сервера
        /// </summary>
        void RemoveServer(string serverChannel);
    }
}
