/*
 * Looks up instrument descriptions by ticker, checks inner symbols, and exposes a TickersChanged
 * event.
 */
using System;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.Common.Data.Generic;

public interface ITickerInfoProvider
{
    FinancialInstrument FindTickerDescription(string ticker);

    bool IsInnerSymbolKnown(string innerSymbol);

    event EventHandler<MarketTickersChangedEventArgs> TickersChanged;
}
