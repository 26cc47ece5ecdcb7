using System;
using System.Collections.Generic;

using Jalvivex.Common.Transport.Interface;
using Jalvivex.Common.Transport.Interface.Util;

namespace Jalvivex.Common.Transport.Channels
{
    /// <summary>
    /// Raised by a named manager with its previous and current state. Comparing the two lets a
    /// handler react only to the transitions it cares about.
    /// </summary>
    public delegate void HandleNamedChannelManagerStateChangeDelegate(
        INamedChannelManager channelManager, ChannelManagerState prevState, ChannelManagerState curState);
    /// <summary>
    /// Raised with the manager and the newly opened named channel. The channel may not have its
    /// final name yet, so watch NameChanged for the rename.
    /// </summary>
    public delegate void HandleNewNamedChannelOpeningDelegate(
        INamedChannelManager channelManager, INamedClientChannel newChannel);

    /// <summary>
    /// Именованный менеджер каналов 
    /// </summary>
    public interface INamedChannelManager : IChannelManager, IDisposable, IReceiveQueueSettingsProvider, ISendQueueSettingsProvider
    {
        /// <summary>
        /// Возвращает соединения по имени. Использует HashTable структуру, поэтому работает шустро
        /// </summary>
		INamedClientChannel this[string name] { get; }

        /// <summary>
        /// Находит соединения по шаблону
        /// </summary>
        IEnumerable<INamedClientChannel> FindByPattern(string pattern);

        /// <summary>
        /// Проверяет, есть ли соединения по шаблону
        /// </summary>
        bool HasByPattern(string pattern);

        /// <summary>
        /// Количество соединений
        /// </summary>
        int ConnectionsCount { get; }
        /// <summary>
        /// Количество пользовательских подключений
        /// </summary>
        int UserConnectionsCount { get; }

        /// <summary>
        /// Количество неизвестных подключений
        /// </summary>
		int UnknownConnectionsCount { get; }

        /// <summary>
        /// Подключения пользователей
        /// </summary>
		IEnumerable<INamedClientChannel> UserConnections { get; }

        /// <summary>
        /// Срабатывает при изменении состояния менеджера каналов
        /// </summary>
        event HandleNamedChannelManagerStateChangeDelegate StateChangedNamed;
        /// <summary>
        /// Срабатывает при открытии и инициализации нового соединения в списке менеджера соединений
        /// </summary>
        event HandleNewNamedChannelOpeningDelegate ChannelOpenedNamed;

        /// <summary>
        /// Закрыть все соединения
        /// </summary>
		void CloseAllConnections();

        /// <summary>
        /// Закрыть неизвестные подключения
        /// </summary>
        void CloseUnknownConnections();

        /// <summary>
        /// Закрыть все пользовательские соединения
        /// </summary>
		void CloseAllUsersConnections();
    }
}
