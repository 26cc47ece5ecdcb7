namespace Jalvivex.Common.Auth
{
    /// <summary>
    /// Триггеры переходов процесса аутентификации
    /// </summary>
    public enum AuthenticationTriggers
    {
        /// <summary>
        /// Запуск
        /// </summary>
        Start = 0,
        /// <summary>
        /// Соединение установлено
        /// </summary>
        HandleConnectionEstablished = 1,
        /// <summary>
        /// Получен адрес сервера авторизации
        /// </summary>
        HandleAuthServerAddress = 2,
        /// <summary>
        /// Не удалось получить адрес сервера авторизации
        /// </summary>
        HandleAuthServerAddressFail = 3,
        /// <summary>
        /// Получен токен авторизации
        /// </summary>
        HandleAuthToken = 4,
        /// <summary>
        /// Ожидание кода подтверждения
        /// </summary>
        WaitingAuthCode = 5,
        /// <summary>
        /// Токен авторизации отклонен
        /// </summary>
        HandleAuthTokenReject = 6,
        /// <summary>
        /// Аутентификация пройдена
        /// </summary>
        HandleAuthenticated = 7,
        /// <summary>
        /// Подключение отклонено
        /// </summary>
        HandleRejected = 8,
        /// <summary>
        /// Сброс учетных данных
        /// </summary>
        ResetCredentials = 9,
        /// <summary>
        /// Истекло время ожидания аутентификации
        /// </summary>
        HandleAuthTimeout = 10,
        /// <summary>
        /// Продолжение после ожидания
        /// </summary>
        ProceedAfterWait = 11,
        /// <summary>
        /// Соединение разорвано
        /// </summary>
        HandleDisconnected = 12,
        /// <summary>
        /// Остановка
        /// </summary>
        Stop = 13
    }
}
