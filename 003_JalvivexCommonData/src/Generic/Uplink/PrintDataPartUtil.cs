using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;

namespace Jalvivex.Common.Data.Generic.Uplink
{
    public static class PrintDataPartUtil
    {
        /// <summary>
        /// Only USMARKET prints are split by whether they update last price, cumulative volume, both
        /// or neither. Other markets always report both.
        /// </summary>
        public static PrintDataPart GetDataPart(MajorMarkets market, MarketPrint marketPrint)
        {
            if (market == MajorMarkets.USMARKET)
            {
                bool updatesPrice = marketPrint.DoesUpdateLastPrice;
                bool updatesVolume = marketPrint.DoesUpdateCumulativeVolume(market);
                if (updatesVolume && updatesPrice)
                    return PrintDataPart.Both;
                if (!updatesVolume && !updatesPrice)
                    return PrintDataPart.Nothing;
                return updatesPrice ? PrintDataPart.Price : PrintDataPart.Volume;
            }
            return PrintDataPart.Both;
        }
    }
}
