/*
 * Ties a market-and-login pair to a segment Guid with value equality, wrapping a MarketAndLogin
 * instead of copying its fields. Equality and hashing combine the segment field with the wrapped
 * pair's own Equals and GetHashCode, so the login case-folding from MarketAndLogin carries over.
 * The == and != operators go through the static object.Equals. That call settles the null and
 * same-reference cases before it reaches the virtual Equals(object).
 */
using Jalvivex.Config.Enums;
using System;

namespace Jalvivex.Common.Domain
{
    public class SegmentMarketAndLogin : IEquatable<SegmentMarketAndLogin>, ISegmentRelated
    {
        public SegmentMarketAndLogin(Guid segmentId, MajorMarkets market, string login) : this(segmentId, new MarketAndLogin(market, login))
        {
        }

        public SegmentMarketAndLogin(Guid segmentId, MarketAndLogin marketAndLogin)
        {
            _segmentId = segmentId;
            _marketAndLogin = marketAndLogin;
        }

        private readonly Guid _segmentId;
        private readonly MarketAndLogin _marketAndLogin;

        public bool Equals(SegmentMarketAndLogin other)
        {
            // This == calls the overloaded operator, which reaches object.Equals(other, null).
            // That returns true only when other is null, so the call does not recurse.
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            bool equalSegment = _segmentId.Equals(other._segmentId);

            // Static object.Equals makes two null wrapped pairs count as equal, while exactly one
            // null pair gives false.
            return equalSegment && Equals(_marketAndLogin, other._marketAndLogin);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((SegmentMarketAndLogin)obj);
        }

        public static bool operator ==(SegmentMarketAndLogin term1, SegmentMarketAndLogin term2)
        {
            return Equals(term1, term2);
        }

        public static bool operator !=(SegmentMarketAndLogin term1, SegmentMarketAndLogin term2)
        {
            return Equals(term1, term2) == false;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Uses the same scheme as MarketAndLogin: the segment hash times 397, wrapping on
                // overflow, XOR the wrapped pair's hash.
                return (_segmentId.GetHashCode() * 397) ^ _marketAndLogin.GetHashCode();
            }
        }

        public override string ToString()
        {
            return string.Format("SegmentId: {0}, Market: {1}, Login: {2}", SegmentId, Market, Login);
        }

        /// <summary>
        /// Equality and hashing read _segmentId directly. An override of this property changes
        /// ToString but not equality.
        /// </summary>
        public virtual Guid SegmentId => _segmentId;

        public MajorMarkets Market => _marketAndLogin.Market;
        public string Login => _marketAndLogin.Login;

        /// <summary>
        /// True only for a Guid.Empty segment, market Unknown and a null login.
        /// </summary>
        public bool IsEmpty => Equals(Empty);

        public MarketAndLogin MarketAndLogin => _marketAndLogin;

        private static readonly SegmentMarketAndLogin Empty =
            new SegmentMarketAndLogin(Guid.Empty, MajorMarkets.Unknown, null);
    }
}
