/*
 * Event arguments that name the major market whose tickers changed; the market is fixed at
 * construction and can only be read.
 */
using System;
using Jalvivex.Config.Enums;

namespace Jalvivex.Common.Data.Generic
{
    public class MarketTickersChangedEventArgs : EventArgs
    {
        private readonly MajorMarkets market;

        public MarketTickersChangedEventArgs(MajorMarkets market)
        {
            this.market = market;
        }

        public MajorMarkets Market { get { return market; } }
    }
}
