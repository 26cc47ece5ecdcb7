using Jalvivex.Common.Utils;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
    /// <summary>
    /// Перечисление интервалов построения графиков
    /// </summary>
	public enum ChartIntervals
    {
        /// <summary>
        /// Одна минута
        /// </summary>
		[UniversalDisplayName("1 minute")]
        Min1 = 0,
        /// <summary>
        /// Пять минут
        /// </summary>
        [UniversalDisplayName("5 minutes")]
        Min5 = 1,
        /// <summary>
        /// Пятнадцать минут
        /// </summary>
        [UniversalDisplayName("15 minutes")]
        Min15 = 5,
        /// <summary>
        /// Тридцать минут
        /// </summary>
        [UniversalDisplayName("30 minutes")]
        Min30 = 6,
        /// <summary>
        /// Час
        /// </summary>
        [UniversalDisplayName("Hour")]
        Hour = 7,
        /// <summary>
        /// День
        /// </summary>
        [UniversalDisplayName("Day")]
        Day = 2,
        /// <summary>
        /// Неделя
        /// </summary>
        [UniversalDisplayName("Week")]
        Week = 3,
        /// <summary>
        /// Месяц
        /// </summary>
        [UniversalDisplayName("Month")]
        Month = 4
    }
}
