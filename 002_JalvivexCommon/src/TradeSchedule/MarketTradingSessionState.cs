namespace Jalvivex.Common.TradeSchedule
{
    /// <summary>
    /// Перечисление, определяющее состояния торговой сессии
    /// </summary>
    public enum MarketTradingSessionState
    {
        /// <summary>
        /// Неизвестная сессия
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Биржа закрыта
        /// </summary>
        Closed,
        /// <summary>
        /// Биржа находится в основной торговой сессии
        /// </summary>
        MainSession,
        /// <summary>
        /// Биржа находится в пре-маркетной сессии
        /// </summary>
        PreMarket,
        /// <summary>
        /// Биржа находится в пост-маркетной сессии
        /// </summary>
        PostMarket
    }

    /// <summary>
    /// Перечисление, определяющее торговые события
    /// </summary>
    public enum TradeScheduleEventType
    {
        /// <summary>
        /// Биржа закрыта
        /// </summary>
        MarketClosed = 0,
        /// <summary>
        /// Завершение торговой сессии
        /// </summary>
        Clearing = -1,
        /// <summary>
        /// Технический перерыв
        /// </summary>
        Break = -2,
        /// <summary>
        /// Начало preMarket сессии
        /// </summary>
        PreMarket = 2,
        /// <summary>
        /// Начало основной торговой сессии
        /// </summary>
        Trading = 1,
        /// <summary>
        /// Возобновление торгов после перерыва
        /// </summary>
        AdditionalTrading = 4,
        /// <summary>
        /// Начало PostMarket сессии
        /// </summary>
        PostMarket = 3,
        /// <summary>
        /// Неизвестное торговое событие
        /// </summary>
        Undefined = -9999
    }
}
