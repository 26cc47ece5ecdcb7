using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    /// <summary>
    /// Перечисление показывает торговые рынки.
    /// </summary>
    public enum TradingMarkets
    {
        /// <summary>
        /// Неизвестный
        /// </summary>
        [UniversalDisplayName]
        Unknown = 0,

        /// <summary>
        /// Настоящий рынок Соединенных Штатов
        /// </summary>
        [UniversalDisplayName("Real US")]
        RealUSMARKET = 101,

        /// <summary>
        /// Демо-рынок Соединенных Штатов
        /// </summary>
        [UniversalDisplayName("Demo US")]
        DemoUSMARKET = 201,

        /// <summary>
        /// Настоящий виртуальный рынок
        /// </summary>
        [UniversalDisplayName("Real VIRTUAL")]
        RealVIRTUAL = 110,

        /// <summary>
        /// Демо виртуальный рынок
        /// </summary>
        [UniversalDisplayName("Demo VIRTUAL")]
        DemoVIRTUAL = 210,

        /// <summary>
        /// Настоящий рынок UTEX
        /// </summary>
        [UniversalDisplayName("Real UTEX")]
        RealUTEX = 112,

        /// <summary>
        /// Демо-рынок UTEX
        /// </summary>
        [UniversalDisplayName("Demo UTEX")]
        DemoUTEX = 212,

        /// <summary>
        /// Настоящий рынок UTEX USDT
        /// </summary>
        [UniversalDisplayName("Real UTEXUSDT")]
        RealUTEXUSDT = 113,

        /// <summary>
        /// Демо-рынок UTEX USDT
        /// </summary>
        [UniversalDisplayName("Demo UTEXUSDT")]
        DemoUTEXUSDT = 213,

        /// <summary>
        /// Настоящий рынок Соединенных Штатов в USDT
        /// </summary>
        [UniversalDisplayName("Real US USDT")]
        RealUSUSDT = 114,

        /// <summary>
        /// Демо-рынок Соединенных Штатов в USDT
        /// </summary>
        [UniversalDisplayName("Demo US USDT")]
        DemoUSUSDT = 214,

        /// <summary>
        /// Настоящий рынок Соединенных Штатов MID
        /// </summary>
        [UniversalDisplayName("Real US MID")]
        RealUSMID = 115,

        /// <summary>
        /// Демо-рынок Соединенных Штатов MID
        /// </summary>
        [UniversalDisplayName("Demo US MID")]
        DemoUSMID = 215,
    }
}
