using System;

using Jalvivex.Common.Data;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Time;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    /// <summary>
	/// Описывает интерфейс объекта, у которого может вычисляться значение времени биржи
	/// </summary>
	public interface IExchangeTimestamped : ISymbolAndMarketRelated, IMarketRelated, ISymbolRelated
    {
        /// <summary>
        /// Возвращает значение биржевого тайммштампа
        /// </summary>
		DateTime? GetExchangeTimestamp(MarketTimeService marketTimeService);
    }
}
