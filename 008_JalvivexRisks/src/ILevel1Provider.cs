/*
 * Level 1 quote access: a lookup by ticker and market that reports through its return value
 * whether a quote was found, plus an update event and per-symbol handler subscription.
 */
using System;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;

namespace Jalvivex.Risks
{
    public interface ILevel1Provider : ILevel1UpdatesProvider
    {
        bool TryGetLevel1Quote(string ticker, MajorMarkets market, out Level1Quote quote);
    }

    public interface ILevel1UpdatesProvider
    {
        event EventHandler<QuoteUpdatedEventArgs> QuoteUpdated;
        void Subscribe(string symbol, EventHandler<QuoteUpdatedEventArgs> action);
        void Unsubscribe(string symbol, EventHandler<QuoteUpdatedEventArgs> action);
    }
}
