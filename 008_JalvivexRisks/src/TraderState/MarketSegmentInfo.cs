/*
 * Segment info that adds the market it belongs to; ToString prints only the market, not the
 * segment id.
 */
using System;
using Jalvivex.Config.Enums;

namespace Jalvivex.Risks.TraderState
{
    public class MarketSegmentInfo : SegmentInfo
    {
        public MarketSegmentInfo(Guid segmentId, MajorMarkets market) : base(segmentId)
        {
            Market = market;
        }

        public MajorMarkets Market { get; }

        public override string ToString()
        {
            return string.Format("Segment {0}", Market);
        }
    }
}
