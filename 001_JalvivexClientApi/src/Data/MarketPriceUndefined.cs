/*
 * Exception for a symbol with no known market price; it keeps the symbol and side, but the message
 * names only the symbol.
 */
using System;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientApi.Data
{
    public class MarketPriceUndefined : Exception
    {
        public string Symbol { get; private set; }
        public Side Side { get; private set; }
        public MarketPriceUndefined(string symbol,Side side) : base("Unknown market price for symbol "+symbol)
        {
            Symbol = symbol;
            Side = side;
        }
    }
}
