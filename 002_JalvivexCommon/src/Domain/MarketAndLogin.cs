/*
 * Pairs a market with a login and gives the pair value equality, so it can serve as a dictionary
 * or set key. The login is lowercased once, at construction. Because of that, equality and hashing
 * both treat logins case-insensitively. Empty marks the unset pair, and IsEmpty tests against it.
 */
using Jalvivex.Config.Enums;
using System;

namespace Jalvivex.Common.Domain
{
    public class MarketAndLogin : IEquatable<MarketAndLogin>
    {
        public MarketAndLogin(MajorMarkets market, string login)
        {
            Market = market;
            // A null login stays null, and "ABC" is stored as "abc". This keeps GetHashCode
            // consistent with the case-insensitive Equals.
            Login = login?.ToLowerInvariant();
        }

        public MajorMarkets Market { get; }
        public string Login { get; }

        public bool Equals(MarketAndLogin other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (Market == other.Market)
            {
                string otherLower = other.Login?.ToLowerInvariant();
                string thisLower = Login?.ToLowerInvariant();
                return string.Equals(thisLower, otherLower);
            }

            return false;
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

            // The exact type check means a subclass instance never equals a base instance through
            // this overload.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((MarketAndLogin)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets the multiply wrap on overflow instead of throwing, and a null
                // login contributes 0.
                return (Market.GetHashCode() * 397) ^ (Login?.GetHashCode() ?? 0);
            }
        }

        public override string ToString()
        {
            return string.Format("Market: {0}, Login: {1}", Market, Login);
        }

        /// <summary>
        /// True only for market Unknown with a null login; a null login under another market is not
        /// empty.
        /// </summary>
        public bool IsEmpty => Equals(Empty);

        public static MarketAndLogin Empty = new MarketAndLogin(MajorMarkets.Unknown, null);
    }
}
