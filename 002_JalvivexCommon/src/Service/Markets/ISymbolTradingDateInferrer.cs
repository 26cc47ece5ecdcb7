using System;

using Jalvivex.Config.Enums;

using Date = Jalvivex.Common.Time.Date;

namespace Jalvivex.Common.Service.Markets
{
    /// <summary>
	/// Интерфейс, отвечающий за определение даты торгов для определенного символа на бирже
	/// </summary>
	public interface ISymbolTradingDateInferrer
    {
        /// <summary>
        /// Возвращает дату торгов
        /// </summary>
		Date GetTradingDate(DateTime marketDateTime, MajorMarkets market, string symbol);
    }
}
