using Jalvivex.Config.Enums;

namespace Jalvivex.Common.Time
{
    /// <summary>
	/// Интерфейс, отвечающий за сервис времени
	/// </summary>
	public interface ITimeService
    {
        /// <summary>
        /// Возвращает текущее время
        /// </summary>
		System.DateTime GetTime(ExchangeTime timeType);

        /// <summary>
        /// Возвращает время торговой площадки
        /// </summary>
        System.DateTime GetTime(MajorMarkets market);

        /// <summary>
        /// Возвращает текущее время в локальном часовом поясе
        /// </summary>
        System.DateTime GetTimeInLocalTimeZone();

        /// <summary>
        /// Возвращает текущее время для локального времени
        /// </summary>
        System.DateTime GetTimeFromLocalTime(System.DateTime localTime);

        /// <summary>
        /// Возвращает время в UTC
        /// </summary>
        System.DateTime GetUtcTime();
    }
}
