namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
    /// <summary>
    /// Перечисление, содержащее типы биржевых индикаторов.
    /// </summary>
    public enum HitType
    {
        /// <summary>
        /// Неизвестный тип срабатывания
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Подошли к биржевому биду такой же цены в таймфрейме
        /// </summary>
        AtBid = 1,

        /// <summary>
        /// Подошли к биржевому аску такой же цены в таймфрейме
        /// </summary>
        AtAsk = 2,

        /// <summary>
        /// Аск выше уровня
        /// </summary>
        AboveAsk = 3,

        /// <summary>
        /// Бид ниже уровня
        /// </summary>
        BelowBid = 4,

        /// <summary>
        /// Бид ниже, аск выше уровня
        /// </summary>
        Between = 5,
    }
}
