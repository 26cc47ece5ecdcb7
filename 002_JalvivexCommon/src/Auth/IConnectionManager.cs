using System;
using System.Threading.Tasks;

namespace Jalvivex.Common.Auth
{
    /// <summary>
    /// Класс-менеджер для подключения к единому серверу авторизации
    /// </summary>
    /// <remarks>
    /// Внутренний менеджер для единого механизма авторизации пользователей и микросервисов
    /// (Не подлежит публичному использованию)
    /// </remarks>
	public interface IConnectionManager
    {
        /// <summary>
        /// Текущий статус подключения к единому серверу авторизации
        /// </summary>
        ServerConnectionStatus Status { get; }

        /// <summary>
        /// Имя "канала" подключения к единому серверу авторизации
        /// </summary>
        string ServerChannelName { get; }

        /// <summary>
        /// Событие, сообщающее об изменении статуса соединения с серером данных полезной нагрузки
        /// </summary>
        event EventHandler<StatusChangedEventArgs> StatusChanged;

        /// <summary>
        /// Задача ожидания входа
        /// </summary>
        Task LoginWaitTask { get; }
        /// <summary>
        /// Returns a task that the caller awaits until the connection is down; the contract does
        /// not say what happens if it is already disconnected.
        /// </summary>
        Task EnsureDisconnectedAsync();

        /// <summary>
        /// Начать процесс подключения к единому серверу авторизации
        /// </summary>
        void Start();

        /// <summary>
        /// Закончить процесс подключения к единому серверу авторизации
        /// </summary>
        void Stop();

        /// <summary>
        /// Повторить попытку подключения к единому серверу авторизации
        /// </summary>
        void Reconnect();

        /// <summary>
        /// Безопасно начать процесс подключения к единому серверу авторизации
        /// </summary>
        bool SafeStart();
    }
}
