/*
 * Looks up segments by Guid for their markets and info, lists all segment ids, and returns every
 * segment info matching a ticker.
 */
namespace Jalvivex.Risks.TraderState
{
    using System;
    using System.Collections.Generic;
    using Jalvivex.Config.Enums;

    public interface ISegmentInfoProvider
    {
        MajorMarkets[] GetMajorMarkets(Guid segmentId);

        ISet<Guid> GetAllSegments();

        SegmentInfo GetSegmentInfo(Guid segmentId);

        IEnumerable<SegmentInfo> GetSegmentInfosForTicker(string ticker);
    }
}
