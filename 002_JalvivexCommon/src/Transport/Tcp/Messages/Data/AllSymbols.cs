/*
 * Carries one market's list of financial instruments as a protobuf message, with value equality on
 * the market and the list field, and a readable ToString for logging.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Utils.Extensions;
using Jalvivex.Config.Enums;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
    [ProtoContract]
    public class AllSymbols : IEquatable<AllSymbols>
    {
        [ProtoMember(1)]
        public List<FinancialInstrument> Symbols { get; set; }

        [ProtoMember(2)]
        public MajorMarkets Market { get; set; }

        public override string ToString()
        {
            return $"AllSymbols[Market={Market},Symbols={Symbols.SafeSurroundAndJoin(", ", "[", "]")}]";
        }

        public bool Equals(AllSymbols other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Equals(Symbols, other.Symbols) 
                   && Equals(Market, other.Market);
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

            // The exact runtime type must match, so a subclass instance never equals an
            // AllSymbols, even when its fields are the same.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((AllSymbols)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Unchecked lets the multiply wrap instead of throwing on overflow; a null list
                // contributes 0, so the hash is then just the market's integer value.
                return ((Symbols != null ? Symbols.GetHashCode() : 0) * 397) ^ (int)Market;
            }
        }
    }
}
