using System.Collections.Generic;

namespace Jalvivex.Common.Transport.Channels
{
    /// <summary>
    /// Именование каналов
    /// </summary>
	public interface IChannelNaming
    {
        /// <summary>
        /// Works out the name of the channel a message came in on from its bus headers.
        /// </summary>
        string GetIncomingChannel(IDictionary<string, string[]> headers);

        /// <summary>
        /// Wildcard pattern that matches channel names carrying the new-connection prefix.
        /// </summary>
        string NewPrefixPattern { get; }

        /// <summary>
        /// Префикс авторизации
        /// </summary>
		string AuthPrefix { get; }
        /// <summary>
        /// Wildcard pattern that matches every authorization channel name.
        /// </summary>
        string AuthPrefixPattern { get; }

        /// <summary>
        /// Возвращает имя авторизационного канала для логина
        /// </summary>
        string GetAuthChannelName(string login);

        /// <summary>
        /// Проверяет, является ли канал авторизационным
        /// </summary>
        bool IsAuthChannel(string name);

        /// <summary>
        /// Возвращает логин из имени канала
        /// </summary>
        string GetLoginFromChannelName(string name);

        /// <summary>
        /// Возвращает имя канала отключения по логину
        /// </summary>
        string GetKickChannelNameByLogin(string login);
    }
}
