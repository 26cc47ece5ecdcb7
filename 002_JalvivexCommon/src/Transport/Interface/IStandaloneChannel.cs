using System;

using Jalvivex.Common.Transport.Interface.Util;

namespace Jalvivex.Common.Transport.Interface
{
    /// <summary>
    /// Самостоятельный канал, устанавливающий исходящее соединение
    /// </summary>
    public interface IStandaloneChannel : IChannel, IDisposable, IReceiveQueueSettingsProvider, ISendQueueSettingsProvider
    {
        /// <summary>
        /// Хост для подключения
        /// </summary>
        string ConnectHost { get; set; }

        /// <summary>
        /// Порт для подключения
        /// </summary>
        int ConnectPort { get; set; }

        /// <summary>
        /// Открыть канал
        /// </summary>
        void Open();

        /// <summary>
        /// Переподключиться
        /// </summary>
        void Reconnect();

        /// <summary>
        /// Автоматическое переподключение
        /// </summary>
        bool AutoReconnect { get; set; }
    }
}
