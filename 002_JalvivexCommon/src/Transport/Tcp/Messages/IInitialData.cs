using System.Collections.Generic;

using Jalvivex.Common.Time;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    /// <summary>
    /// Начальные данные торговой площадки
    /// </summary>
    public interface IInitialData
    {
        /// <summary>
        /// Торговая площадка
        /// </summary>
        MajorMarkets Market { get; }

        /// <summary>
        /// Дата торговли
        /// </summary>
        Date TradingDate { get; }

        /// <summary>
        /// Список сделок
        /// </summary>
        List<Execution> TradeList { get; }

        /// <summary>
        /// Список ордеров
        /// </summary>
        List<Order> OrderList { get; }
    }
}
