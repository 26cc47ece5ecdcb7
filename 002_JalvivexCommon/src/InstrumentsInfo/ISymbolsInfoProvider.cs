using System.Collections.Generic;

using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;

namespace Jalvivex.Common.InstrumentsInfo
{
    /// <summary>
	/// Интерфейс, предоставляющий информацию о биржевых инструментах
	/// </summary>
	public interface ISymbolsInfoProvider
    {
        /// <summary>
        /// Возвращает инструменты торговой площадки
        /// </summary>
		IEnumerable<FinancialInstrument> GetSymbolsByMarket(MajorMarkets market);

        /// <summary>
        /// Проверяет, является ли инструмент инструментом Nasdaq
        /// </summary>
        bool IsNsdqInstrument(string symbol);
    }
}
