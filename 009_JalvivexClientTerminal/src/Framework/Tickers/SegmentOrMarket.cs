using System;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientTerminal.Framework.Tickers
{
    /// <summary>
    /// Either a trading segment id or a major market; the default value is Empty (no segment, market Unknown).
    /// </summary>
    public struct SegmentOrMarket : IEquatable<SegmentOrMarket>
    {
        public static readonly SegmentOrMarket Empty = default(SegmentOrMarket);

        private Guid segmentId;
        private MajorMarkets market;

        private SegmentOrMarket(Guid segmentId, MajorMarkets market)
        {
            this.segmentId = segmentId;
            this.market = market;
        }

        public static SegmentOrMarket FromSegment(Guid segmentId) => new SegmentOrMarket(segmentId, MajorMarkets.Unknown);

        public static SegmentOrMarket FromMarket(MajorMarkets market) => new SegmentOrMarket(Guid.Empty, market);

        public Guid SegmentId
        {
            get { return segmentId; }
            set { segmentId = value; }
        }

        public MajorMarkets Market
        {
            get { return market; }
            set { market = value; }
        }

        public bool IsSegment => segmentId != Guid.Empty;

        /// <summary>
        /// A segment gives the market it belongs to, or Unknown when the id maps to none.
        /// </summary>
        public static explicit operator MajorMarkets(SegmentOrMarket value)
        {
            if (!value.IsSegment)
                return value.market;
            return value.segmentId.TryConvertToTradingMarket(out TradingMarkets tradingMarket) ? tradingMarket.ToMajorMarket() : MajorMarkets.Unknown;
        }

        /// <summary>
        /// A market alone names no segment and gives Guid.Empty.
        /// </summary>
        public static explicit operator Guid(SegmentOrMarket value) => value.segmentId;

        public bool Equals(SegmentOrMarket other) => segmentId == other.segmentId && market == other.market;

        public override bool Equals(object obj) => obj is SegmentOrMarket other && Equals(other);

        public override int GetHashCode() => segmentId.GetHashCode() * 397 ^ (int)market;

        public static bool operator ==(SegmentOrMarket left, SegmentOrMarket right) => left.Equals(right);

        public static bool operator !=(SegmentOrMarket left, SegmentOrMarket right) => !left.Equals(right);

        public override string ToString() => IsSegment ? segmentId.ToString() : market.ToString();
    }
}
