/*
 * Supplies financial instruments, optionally filtered by text and capped at maxResults, finds a
 * single ticker, and raises TickerListUpdated.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Framework.Tickers {
    public interface ITickerManager {
        event EventHandler<TickerListUpdatedEventArgs> TickerListUpdated;
        ICollection<FinancialInstrument> GetTickerList();
        ICollection<FinancialInstrument> GetTickerList(string filter, int maxResults);
        FinancialInstrument FindTicker(string newTicker);
    }
}
