using System;

namespace Jalvivex.Risks.TraderState
{
    /// <summary>
    /// A trading segment; Empty stands for the empty segment id.
    /// </summary>
    public abstract class SegmentInfo
    {
        public static readonly SegmentInfo Empty = new EmptySegmentInfo();

        protected SegmentInfo(Guid segmentId)
        {
            SegmentId = segmentId;
        }

        public Guid SegmentId { get; }

        private sealed class EmptySegmentInfo : SegmentInfo
        {
            public EmptySegmentInfo() : base(Guid.Empty)
            {
            }
        }
    }
}
