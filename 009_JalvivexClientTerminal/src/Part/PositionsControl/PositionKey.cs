/*
 * Immutable key for one position, made of trader id, trading segment id and ticker. Through its
 * interfaces a position can be matched by segment, market or trader.
 */
using System;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientTerminal.Part.PositionsControl
{
    public class PositionKey : ISegmentMarketAndTraderRelated, ISegmentRelated, IMarketAndTraderRelated, IMarketRelated, ITraderRelated
    {
        private readonly string traderId;
        private readonly string ticker;
        private readonly Guid segmentId;

        public PositionKey(string traderId, Guid segmentId, string ticker)
        {
            this.traderId = traderId;
            this.ticker = ticker;
            this.segmentId = segmentId;
        }

        public Guid SegmentId => segmentId;

        public string TraderId => traderId;

        public string Ticker => ticker;

        /// <summary>
        /// Not stored: the market is computed from the ticker on every read, so it always agrees
        /// with Ticker.
        /// </summary>
        public MajorMarkets Market => SymbolUtils.GetMarket(Ticker);
    }
}
