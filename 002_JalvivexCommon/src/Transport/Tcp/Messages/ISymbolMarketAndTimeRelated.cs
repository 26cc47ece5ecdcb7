using System;

using Jalvivex.Common.Data;
using Jalvivex.Common.Domain;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    /// <summary>
    /// Интерфейс сообщения, привязанного к бирже и ко времени и к символу
    /// </summary>
    public interface ISymbolMarketAndTimeRelated : ISymbolAndMarketRelated, IMarketRelated, ISymbolRelated
    {
        /// <summary>
        /// Временная метка
        /// </summary>
		DateTime Time { get; }
    }
}
