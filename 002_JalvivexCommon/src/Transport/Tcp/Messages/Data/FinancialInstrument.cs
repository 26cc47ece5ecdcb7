/*
 * Describes a tradable instrument by symbol, name and optional primary market, set once through
 * the constructor and read through get-only properties. Ordering, equality and hashing all use
 * Symbol alone, so two instances with the same symbol but different names or markets are equal and
 * sort together.
 */
using System;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
    [ProtoContract]
    public class FinancialInstrument : IComparable
    {
        /// <summary>
        /// Tags sit on the private fields because the public properties have no setters.
        /// </summary>
        [ProtoMember(1)]
        private readonly String _symbol;

        [ProtoMember(2)]
        private readonly String _name;

        [ProtoMember(3)]
        private readonly String _primaryMarket;

        // Only necessary for serialization
        protected FinancialInstrument()
        { }

        public FinancialInstrument(String symbol, String name, String primaryMarket = null)
        {
            _symbol = symbol;
            _name = name;
            _primaryMarket = primaryMarket;
        }

        public String Symbol => _symbol;

        public String Name => _name;

        public string PrimaryMarket => _primaryMarket;

        /// <summary>
        /// Uses an ordinal, case-sensitive comparison, so "ABC" sorts before "abc". A null
        /// argument, or any object that is not a FinancialInstrument, returns 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            FinancialInstrument one = obj as FinancialInstrument;

            if (one == null)
                return 1;

            return String.CompareOrdinal(Symbol, one.Symbol);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the exact type FinancialInstrument, so an instance of a subclass never
            // equals anything through this overload.
            return obj.GetType() == typeof(FinancialInstrument) && Equals((FinancialInstrument)obj);
        }

        public override int GetHashCode()
        {
            // A null Symbol hashes to 0, which fits Equals treating two null symbols as equal.
            return Symbol?.GetHashCode() ?? 0;
        }

        public bool Equals(FinancialInstrument other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Equals(other.Symbol, Symbol);
        }

        public override String ToString()
        {
            return "PrimaryMarket: " + PrimaryMarket + ", Symbol: " + Symbol;
        }
    }
}
