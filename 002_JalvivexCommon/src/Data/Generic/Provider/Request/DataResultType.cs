namespace Jalvivex.Common.Data.Generic.Provider.Request
{
    /// <summary>
	/// Перечисление типов результата запроса
	/// </summary>
	public enum DataResultType
    {
        /// <summary>
        /// Неизвестный
        /// </summary>
		Unknown,
        /// <summary>
        /// Успешный
        /// </summary>
        Success,
        /// <summary>
        /// Пустой снэпшот
        /// </summary>
        EmptySnapshot,
        /// <summary>
        /// Ошибка
        /// </summary>
        Error,
        /// <summary>
        /// Таймаут
        /// </summary>
        Timeout
    }
}
