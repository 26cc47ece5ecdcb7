/*
 * Extension methods that turn a segment Guid, a MajorMarkets value or a TradingMarkets value into
 * a SegmentOrMarket, and nullable overloads that map null to null.
 */
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using System;

namespace Jalvivex.ClientTerminal.Framework.Tickers
{
    public static class SegmentOrMarketExtensions
    {
        public static SegmentOrMarket ToSegmentOrMarket(this Guid segmentId)
        {
            return SegmentOrMarket.FromSegment(segmentId);
        }

        public static SegmentOrMarket ToSegmentOrMarket(this MajorMarkets market)
        {
            return SegmentOrMarket.FromMarket(market);
        }

        /// <summary>
        /// A trading market becomes a segment through the Guid that ToGuid returns, not a market.
        /// </summary>
        public static SegmentOrMarket ToSegmentOrMarket(this TradingMarkets tradingMarket)
        {
            return SegmentOrMarket.FromSegment(tradingMarket.ToGuid());
        }

        /// <summary>
        /// A null input gives a null result. A present value goes through FromSegment just as in
        /// the non-nullable overload.
        /// </summary>
        public static SegmentOrMarket? ToSegmentOrMarket(this Guid? segmentId)
        {
            return segmentId == null ? (SegmentOrMarket?)null : SegmentOrMarket.FromSegment(segmentId.Value);
        }

        public static SegmentOrMarket? ToSegmentOrMarket(this MajorMarkets? market)
        {
            return market == null ? (SegmentOrMarket?)null : SegmentOrMarket.FromMarket(market.Value);
        }
    }
}
