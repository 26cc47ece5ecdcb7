namespace Jalvivex.Common.Transport.Tcp.Messages
{
    /// <summary>
    /// Перечисление, содержащее причины отклонения запроса на отмену ордера
    /// </summary>
	public enum CancellationRejectReason
    {
        /// <summary>
        /// Не определено
        /// </summary>
		Undefined,

        /// <summary>
        /// Отмена запроса отклоняется
        /// </summary>
        CancelDenied,

        /// <summary>
        /// Целевой рынок не обрабатывает ордера
        /// </summary>
        MarketDoesNotProcess,

        /// <summary>
        /// Пользователь не найден
        /// </summary>
        UnknownUser,

        /// <summary>
        /// Пользователь заблокирован
        /// </summary>
        UserIsBlocked,

        /// <summary>
        /// Ордер не найден
        /// </summary>
        UnknownOrder,

        /// <summary>
        /// Рынок не определен
        /// </summary>
        UnknownMarket,

        /// <summary>
        /// Целевой рынок не доступен
        /// </summary>
        MarketIsNotAvailable
    }
}
