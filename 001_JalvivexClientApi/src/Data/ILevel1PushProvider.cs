/*
 * Looks up Level 1 quotes for a ticker and delivers them to a handler; the returned IDisposable
 * belongs to the caller.
 */
using System;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientApi.Data
{
    public delegate void Level1QuoteHandler(string ticker, Level1Quote quote);

    public interface ILevel1PushProvider
    {
        IDisposable FindLevel1Quote(string ticker, Level1QuoteHandler quoteHandler);
    }
}
