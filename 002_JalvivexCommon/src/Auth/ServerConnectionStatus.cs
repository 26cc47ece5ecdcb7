using Jalvivex.Common.Utils;

namespace Jalvivex.Common.Auth
{
    /// <summary>
	/// Статус подключения к серверу данных полезной нагрузки
	/// </summary>
	public enum ServerConnectionStatus
    {
        /// <summary>
        /// Процесс подключения пока еще не начался
        /// </summary>
		[UniversalDisplayName("Connection not started yet")]
        Disconnected,
        /// <summary>
        /// Процесс подключения начался, но еще не закончен
        /// </summary>
        [UniversalDisplayName("Connection in progress...")]
		Connecting,
        /// <summary>
        /// Установлено соединение с севрером данных полезной нагрузки
        /// </summary>
        [UniversalDisplayName("Waiting for authentication...")]
        Connected,
        /// <summary>
        /// Отправлен запрос на получение адреса единого сервера авторизации
        /// </summary>
        [UniversalDisplayName("Requesting auth server address...")]
        RequestingAuthServerAddress,
        /// <summary>
        /// Получен корректный ответ от сервера данных полезной нагрузки о месторасположении единого сервера авторизации
        /// </summary>
        [UniversalDisplayName("Auth server address request success")]
        AuthServerAddressRecieved,
        /// <summary>
        /// Получен некорректный ответ от сервера данных полезной нагрузки о месторасположении единого сервера авторизации
        /// </summary>
        [UniversalDisplayName("Fail to recieve auth server address")]
        AuthServerAddressRequestFailed,
        /// <summary>
        /// Получен токен от единого сервера авторизации
        /// </summary>
        [UniversalDisplayName("Token recieved from auth server")]
        AuthTokenRecieved,
        /// <summary>
        /// Ожидание кода подтверждения
        /// </summary>
        [UniversalDisplayName("Waiting verification code")]
        WaitingVerificationCode,
        /// <summary>
        /// Получен ответ о провале обмена токеном с единым севрером авторизации
        /// </summary>
        [UniversalDisplayName("Unsuccessful token recieving")]
        AuthTokenFailed,
        /// <summary>
        /// Вышел timeout ответа от единого сервера авторизации
        /// </summary>
        [UniversalDisplayName("No authentication response")]
        NoAuthResponse,
        /// <summary>
        /// Подключение к серверу данных полезной нагрузки получено
        /// </summary>
        [UniversalDisplayName("Connected successfully")]
        LoggedIn,
        /// <summary>
        /// Ответ от сервера данных полезной нагрузки об отказе в подключении получен
        /// </summary>
        [UniversalDisplayName("Connection rejected")]
        Rejected,
        /// <summary>
        /// Ожидание перед повторным подключением
        /// </summary>
        [UniversalDisplayName("Waiting before connection")]
        WaitingBeforeReconnect,
        /// <summary>
        /// Идет процесс остановки подключения к серверу
        /// </summary>
        [UniversalDisplayName("Stop in progress...")]
        Stopping
    }
}
