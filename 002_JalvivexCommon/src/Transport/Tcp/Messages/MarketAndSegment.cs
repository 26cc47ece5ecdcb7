/*
 * Carries a market and segment id over protobuf, with value equality on both fields.
 */
using Jalvivex.Config.Enums;
using ProtoBuf;
using System;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoContract]
    public class MarketAndSegment
    {
        /// <summary>
        /// protobuf-net creates instances through this constructor when deserializing.
        /// </summary>
        public MarketAndSegment() { }

        public MarketAndSegment(MajorMarkets market, Guid segmentId)
        {
            Market = market;
            SegmentId = segmentId;
        }

        /// <summary>
        /// Tags 1 and 2 fix the wire format, so changing them breaks reading existing data.
        /// </summary>
        [ProtoMember(1)]
        public Guid SegmentId { get; set; }

        [ProtoMember(2)]
        public MajorMarkets Market { get; set; }

        protected bool Equals(MarketAndSegment other)
        {
            return SegmentId.Equals(other.SegmentId) && Market == other.Market;
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check means a subclass never equals a base instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((MarketAndSegment)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets the multiplication wrap on overflow instead of throwing.
                return (SegmentId.GetHashCode() * 397) ^ (int)Market;
            }
        }
    }
}
