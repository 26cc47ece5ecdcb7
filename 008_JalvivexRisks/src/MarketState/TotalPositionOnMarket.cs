/*
 * Position types. A struct pairs symbol and native account as a dictionary key, a read-only class
 * holds symbol, quantity and account, and an extension converts the transport message into that
 * class. MarketState keys each position by the pair built from the position's own symbol and
 * account.
 */
using System;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.Risks.MarketState
{
    public struct NativeAccountIdAndSymbol : IEquatable<NativeAccountIdAndSymbol>
    {
        private readonly string symbol;
        private readonly string nativeAccountId;

        public NativeAccountIdAndSymbol(string symbol, string nativeAccountId)
        {
            this.symbol = symbol;
            this.nativeAccountId = nativeAccountId;
        }

        public bool Equals(NativeAccountIdAndSymbol other)
        {
            // Both fields use ordinal string comparison, and two nulls count as equal, so keys
            // that both have a null account match.
            return string.Equals(NativeAccountId, other.NativeAccountId) 
                && string.Equals(Symbol, other.Symbol);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is NativeAccountIdAndSymbol && Equals((NativeAccountIdAndSymbol)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the field hashes by multiplying by 397 and XOR-ing; null fields hash as
                // 0. Keys that are equal under Equals get the same hash.
                return ((NativeAccountId != null ? NativeAccountId.GetHashCode() : 0)*397)
                    ^ (Symbol != null ? Symbol.GetHashCode() : 0);
            }
        }

        public string NativeAccountId
        {
            get { return nativeAccountId; }
        }

        public string Symbol
        {
            get { return symbol; }
        }
    }

	public class TotalPositionOnMarket
	{
        private readonly string symbol;
        private readonly long quantity;
        private readonly string nativeAccount;

        /// <summary>
        /// The account defaults to null, which becomes a null NativeAccountId in the MarketState
        /// key.
        /// </summary>
        public TotalPositionOnMarket(string symbol, long quantity, string nativeAccount=null)
        {
            this.symbol = symbol;
            this.quantity = quantity;
            this.nativeAccount = nativeAccount;
        }

        public string Symbol
        {
            get { return symbol; }
        }

        public long Quantity
        {
            get { return quantity; }
        }

        public string NativeAccount
        {
            get { return nativeAccount; }
        }

	}

    public static class TotalPositionOnMarketExtensions
	{
        public static TotalPositionOnMarket ToDomain(this TotalPositionOnMarketMessage totalPositionMessage)
        {
            // Maps Qnty to Quantity and Account to NativeAccount, with no validation.
            return new TotalPositionOnMarket(totalPositionMessage.Symbol, totalPositionMessage.Qnty, totalPositionMessage.Account);
        }

	}
}
