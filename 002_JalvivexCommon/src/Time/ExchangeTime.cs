using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;

namespace Jalvivex.Common.Time
{
    /// <summary>
	/// Перечисление биржевых зон времени
	/// </summary>
	public enum ExchangeTime
    {
        /// <summary>
        /// Нью-йоркское время
        /// </summary>
		[UniversalDisplayName("New York")]
        NewYork,
        /// <summary>
        /// Московское время
        /// </summary>
        [UniversalDisplayName]
        Moscow
    }
}
