/*
 * Exception for a symbol name that cannot be used, keeping the offending symbol in Symbol; the
 * first constructor builds its message from that symbol.
 */
using System;

namespace Jalvivex.Common.Utils
{
    public class InvalidSymbolName : Exception
    {
        public InvalidSymbolName(string fullSymbol) : base("Invalid symbol " + fullSymbol)
        {
            Symbol = fullSymbol;
        }

        public InvalidSymbolName(string fullSymbol, string message) : base(message)
        {
            Symbol = fullSymbol;
        }

        public string Symbol { get; private set; }
    }
}
