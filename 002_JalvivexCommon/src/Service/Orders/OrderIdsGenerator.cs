using System;
using System.Globalization;
using System.Threading;
using Jalvivex.Common.Time;
using Jalvivex.Config.Enums;

namespace Jalvivex.Common.Service.Orders
{
    /// <summary>
    /// Issues order ids in one order space: space, market, trader, UTC time and a running number keep them apart.
    /// </summary>
    public class OrderIdsGenerator
    {
        private readonly OrderSpace _orderSpace;
        private int _counter;

        public OrderIdsGenerator(OrderSpace orderSpace)
        {
            _orderSpace = orderSpace;
        }

        public string CreateNewId(string traderId, MajorMarkets market, ITimeService timeService)
        {
            return CreateNewId(traderId, market, timeService.GetUtcTime());
        }

        public string CreateNewId(string traderId, MajorMarkets market, DateTime utcTime)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}-{1}-{2}-{3:yyyyMMddHHmmssfff}-{4}",
                (int)_orderSpace, (int)market, traderId, utcTime, Interlocked.Increment(ref _counter));
        }
    }
}
