using System;
using System.Diagnostics;
using Jalvivex.ClientTerminal.Framework.Tickers;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientTerminal.Framework.Linkage.Data
{
    /// <summary>
    /// Identity and equality come from PartialLinkInfo; this type guarantees a non-null ticker and
    /// a present segment or market.
    /// </summary>
    [DebuggerDisplay("LinkInfo : {ToString()}")]
    public class LinkInfo : PartialLinkInfo, IEquatable<LinkInfo>
    {
        /// <summary>
        /// Shared placeholder with an empty ticker; IsValid is expected to reject it, so no
        /// subscriptions are made until a real link is set.
        /// </summary>
        public readonly static LinkInfo Empty = new LinkInfo("", SegmentOrMarket.Empty);

        /// <summary>
        /// A null ticker is stored as an empty string, so Ticker is never null on a full link.
        /// </summary>
        public LinkInfo(string ticker, SegmentOrMarket segmentOrMarket)
            : base(ticker ?? "", segmentOrMarket)
        {
        }

        public static LinkInfo CreateFromSegment(string ticker, Guid segmentId)
        {
            MajorMarkets major;
            // The conversion result is ignored; when the segment cannot be mapped, major keeps
            // whatever value the call leaves in it.
            segmentId.TryConvertToMajorMarket(out major);

            var segmentOrMarket = major.ToSegmentOrMarket();
            return new LinkInfo(ticker, segmentOrMarket);
        }

        /// <summary>
        /// Hides the nullable base property and unwraps it; a full link must always carry a segment
        /// or market.
        /// </summary>
        public new SegmentOrMarket SegmentOrMarket
        {
            get { return base.SegmentOrMarket.Value; }
        }

        public Guid GetSegmentId(TradingMode mode)
        {
            return ((MajorMarkets) SegmentOrMarket).ToTradingMarket(mode).ToGuid();
        }

        public bool Equals(LinkInfo other)
        {
            return base.Equals(other);
        }

        /// <summary>
        /// Fields left null in the partial info keep their current values, e.g. {Ticker=null,
        /// Segment=Nasdaq} applied to {JNJ~US, X} gives {JNJ~US, Nasdaq}. A ticker of a known market
        /// other than the current segment's comes with its own market, so the link stays valid.
        /// </summary>
        public LinkInfo GetMergedInfo(PartialLinkInfo newLinkInfo)
        {
            var ticker = newLinkInfo.Ticker ?? Ticker;
            var market = newLinkInfo.Ticker.GetMarket();
            var segment = newLinkInfo.SegmentOrMarket ?? (market == MajorMarkets.Unknown || market == (MajorMarkets) SegmentOrMarket ? SegmentOrMarket : market.ToSegmentOrMarket());

            return new LinkInfo(ticker, segment);
        }

        /// <summary>
        /// A null field in the partial info means "unchanged", so it never counts as a change.
        /// </summary>
        public bool HasChanges(PartialLinkInfo changedLinkInfo)
        {
            return (changedLinkInfo.Ticker != null && changedLinkInfo.Ticker != Ticker) ||
                (changedLinkInfo.SegmentOrMarket != null && changedLinkInfo.SegmentOrMarket != SegmentOrMarket);
        }

        /// <summary>
        /// Valid only when the ticker maps to a known market and that market matches the link's
        /// segment or market.
        /// </summary>
        public bool IsValid()
        {
            var ticker = Ticker;
            var segment = SegmentOrMarket;

            // Ticker should be valid
            var tickerMarket = ticker.GetMarket();
            if (tickerMarket == MajorMarkets.Unknown)
                return false;

            // Market or segment should be not empty
            var linkMarket = (MajorMarkets) segment;
            if (linkMarket == MajorMarkets.Unknown)
                return false;

            // Components should be same
            if (linkMarket != tickerMarket)
                return false;

            return true;
        }

        public override string ToString()
        {
            // Doubled braces are literal, so the output looks like "{JNJ~US,Nasdaq}".
            return string.Format("{{{0},{1}}}", Ticker, SegmentOrMarket);
        }
    }
}
