using Jalvivex.Common.Utils;
namespace Jalvivex.Config.Enums
{
    /// <summary>
    /// Numeric values are not contiguous (0, 1, 5, 12 to 15), so keep existing numbers when adding
    /// members. Members without a display name argument use the attribute's default name.
    /// </summary>
    public enum MajorMarkets
    {
        /// <summary>
        /// Рынок не известен
        /// </summary>
        [UniversalDisplayName]
        Unknown = 0,

        /// <summary>
        /// Американские площадки
        /// </summary>
        [UniversalDisplayName("US")]
        USMARKET = 1,
        
        /// <summary>
        /// Виртуальные площадки
        /// </summary>
        [UniversalDisplayName]
        VIRTUAL = 5,

        /// <summary>
        /// UTEX 
        /// </summary>
        [UniversalDisplayName]
        UTEX = 12,

        /// <summary>
        /// UTEXUSDT 
        /// </summary>
        [UniversalDisplayName]
        UTEXUSDT = 13,

        /// <summary>
        /// Американские площадки USDT
        /// </summary> 
        [UniversalDisplayName("US USDT")]
        USUSDT = 14,

        /// <summary>
        /// Американские площадки MID
        /// </summary> 
        [UniversalDisplayName("US MID")]
        USMID = 15

    }
}
