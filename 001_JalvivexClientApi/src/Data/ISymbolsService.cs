/*
 * Extends ticker info lookup with the global set of financial instruments and an event raised when
 * the ticker list changes.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientApi.Data
{
    public interface ISymbolsService : ITickerInfoProvider
    {
        ISet<FinancialInstrument> GetGlobalTickerList();
        event EventHandler<TickerListChangedEventArgs> TickerListChanged;
    }
}
