using System;
using System.Net;

using Jalvivex.Common.Transport.Interface.Util;

namespace Jalvivex.Common.Transport.Interface
{
    /// <summary>
    /// Менеджер каналов, принимающий входящие соединения
    /// </summary>
    public interface IChannelManager : IDisposable, IReceiveQueueSettingsProvider, ISendQueueSettingsProvider
    {
        /// <summary>
        /// Текущее состояние менеджера каналов
        /// </summary>
        ChannelManagerState State { get; }

        /// <summary>
        /// IP-адрес прослушивания
        /// </summary>
        string ListenIp { get; set; }

        /// <summary>
        /// Порт прослушивания
        /// </summary>
        int ListenPort { get; set; }

        /// <summary>
        /// Начать прослушивание
        /// </summary>
        void StartListening();

        /// <summary>
        /// Остановить прослушивание
        /// </summary>
        void StopListening();

        /// <summary>
        /// Срабатывает при изменении состояния менеджера каналов
        /// </summary>
        event HandleChannelManagerStateChangeDelegate StateChanged;

        /// <summary>
        /// Срабатывает при открытии нового канала
        /// </summary>
        event HandleNewChannelOpeningDelegate ChannelOpened;

        /// <summary>
        /// Максимальное количество одновременных соединений
        /// </summary>
        int MaxSimultaneousConnections { get; set; }

        /// <summary>
        /// Количество дополнительных обработчиков
        /// </summary>
        int ExtraWorkers { get; set; }

        /// <summary>
        /// Количество приемников соединений
        /// </summary>
        int AccceptorCount { get; set; }

        /// <summary>
        /// Длина буфера сокета
        /// </summary>
        int SocketBufferLength { get; set; }

        /// <summary>
        /// Локальная конечная точка
        /// </summary>
        IPEndPoint LocalEndPoint { get; set; }

        /// <summary>
        /// Максимальное количество ожидающих соединений
        /// </summary>
        int MaxPendingConnections { get; set; }
    }
}
