/*
 * Value key that pairs a market with a data type. Equality and hashing are based on both fields,
 * so two separately created instances find the same entry in a dictionary.
 */
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientApi.Auth
{
    public class MarketDataType
    {
        private readonly MajorMarkets market;
        private readonly DataType type;

        public MarketDataType(MajorMarkets market, DataType type)
        {
            this.market = market;
            this.type = type;
        }

        public MajorMarkets Market
        {
            get { return market; }
        }

        public DataType Type
        {
            get { return type; }
        }

        protected bool Equals(MarketDataType other)
        {
            return market == other.market && type == other.type;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // This exact type check means an instance of a derived class never equals a base
            // instance, even with the same fields.
            if (obj.GetType() != GetType()) return false;
            return Equals((MarketDataType) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Mixes the two enum values as integers. For example, market 2 and type 1 give
                // 2*397 = 794, then 794 ^ 1 = 795. The unchecked block lets large products wrap
                // instead of throwing.
                return ((int) market*397) ^ ((int) type);
            }
        }

        public static bool operator ==(MarketDataType left, MarketDataType right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(MarketDataType left, MarketDataType right)
        {
            return !object.Equals(left, right);
        }

        public override string ToString()
        {
            return $"[Market={Market},DataType={Type}]";
        }
    }
}
