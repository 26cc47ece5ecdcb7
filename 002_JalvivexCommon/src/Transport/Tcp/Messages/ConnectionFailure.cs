namespace Jalvivex.Common.Transport.Tcp.Messages
{
    /// <summary>
    /// Коды ошибок при неудачном подключении
    /// </summary>
    public enum ConnectionFailure
    {
        /// <summary>
        /// Неверный логин
        /// </summary>
        InvalidLogin = 0,
        /// <summary>
        /// Пользователь уже подключен
        /// </summary>
        AlreadyLoggedIn = 1,
        /// <summary>
        /// Неправильная версия
        /// </summary>
        InvalidVersion = 2,
        /// <summary>
        /// Пользователь заблокирован
        /// </summary>
        ClientBlocked = 3
    }
}
