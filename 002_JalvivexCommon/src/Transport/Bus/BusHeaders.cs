using Jalvivex.Config.Enums;

namespace Jalvivex.Common.Transport.Bus
{
    /// <summary>
	/// Имена заголовков сообщений шины
	/// </summary>
	public static class BusHeaders
    {
        /// <summary>
		/// "кому" гарантирует отправку на один конкретный адрес
		/// </summary>
		public const string ToHeader = "to";
        /// <summary>
        /// "от кого" - адрес отправителя
        /// </summary>
        public const string FromHeader = "from";

        /// <summary>
        /// "toPattern" шаблон с wildcard
        /// </summary>
        public const string ToPatternHeader = "toPattern";
        /// <summary>
        /// "market" - торговая площадка
        /// </summary>
		public const string MarketHeader = "market";

        /// <summary>
		/// «кому List» гарантирует отправку по нескольким конкретным адресам
		/// </summary>
		public const string ToListHeader = "toList";

        /// <summary>
        /// "trader" - трейдер
        /// </summary>
        public const string TraderHeader = "trader";
    }
}
