/*
 * Event data carrying a set of financial instruments and the major market whose ticker list
 * changed. The set is stored as given, not copied, so later changes the sender makes to it show
 * through Tickers.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientApi.Data
{
    public class TickerListChangedEventArgs : EventArgs
    {
        private readonly ISet<FinancialInstrument> tickers;
        private readonly MajorMarkets changedMarket;

        public TickerListChangedEventArgs(ISet<FinancialInstrument> tickers, MajorMarkets changedMarket)
        {
            this.tickers = tickers;
            this.changedMarket = changedMarket;
        }

        public ISet<FinancialInstrument> Tickers
        {
            get { return tickers; }
        }

        public MajorMarkets ChangedMarket
        {
            get { return changedMarket; }
        }
    }
}
