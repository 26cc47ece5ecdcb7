/*
 * Event data for a Level 1 quote change, carrying the symbol, the update and price-change kinds,
 * the quote and its market. Only the symbol can change after construction, and only through
 * CloneAndOverride, which reuses every other value for a different symbol.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;
using System;

namespace Jalvivex.Risks
{
    public class QuoteUpdatedEventArgs : EventArgs, ICloneable
    {
        public QuoteUpdatedEventArgs(string symbol, QuoteUpdateType updateType, PricesChangeType priceChangedType, Level1Quote quote, MajorMarkets market)
        {
            Market = market;
            Symbol = symbol;
            UpdateType = updateType;
            PriceChangedType = priceChangedType;
            Quote = quote;
        }

        public string Symbol { get; private set; }
        public QuoteUpdateType UpdateType { get; }
        public PricesChangeType PriceChangedType { get; }
        public Level1Quote Quote { get; }
        public MajorMarkets Market { get; }

        /// <summary>
        /// MemberwiseClone is shallow, so the copy shares the same Level1Quote instance with the
        /// original.
        /// </summary>
        public QuoteUpdatedEventArgs CloneAndOverride(string newSymbol)
        {
            var newEventArgs = (QuoteUpdatedEventArgs)Clone();
            newEventArgs.Symbol = newSymbol;
            return newEventArgs;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
