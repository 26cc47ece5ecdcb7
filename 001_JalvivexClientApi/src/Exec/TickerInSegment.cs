/*
 * Immutable pairing of a ticker string with a segment Guid, with value equality and hashing over
 * both fields so instances can serve as dictionary or set keys.
 */
using System;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientApi.Exec
{
    public class TickerInSegment : IEquatable<TickerInSegment>, ISegmentRelated
    {
        public TickerInSegment(string ticker, Guid segmentId)
        {
            Ticker = ticker;
            SegmentId = segmentId;
        }

        public string Ticker { get; }
        public Guid SegmentId { get; }

        public bool Equals(TickerInSegment other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // Ticker comparison is ordinal and case-sensitive, so "abc" and "ABC" in one segment
            // are distinct.
            return string.Equals(Ticker, other.Ticker) && SegmentId.Equals(other.SegmentId);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact-type check means a subclass instance never equals a base instance, even
            // with identical fields.
            return obj.GetType() == GetType() && Equals((TickerInSegment) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Unchecked arithmetic lets the multiplication overflow and wrap instead of
                // throwing; a null ticker contributes zero.
                return ((Ticker != null ? Ticker.GetHashCode() : 0) * 397) ^ SegmentId.GetHashCode();
            }
        }

        public static bool operator ==(TickerInSegment left, TickerInSegment right)
        {
            // Static object.Equals makes two nulls equal and one null unequal.
            return Equals(left, right);
        }

        public static bool operator !=(TickerInSegment left, TickerInSegment right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            return $"[{Ticker} in {SegmentId.ToTradingMarket().GetEnumValueDisplayName()}]";
        }
    }
}
