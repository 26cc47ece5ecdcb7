/*
 * Event data carrying the ticker of a requested Level1 quote, fixed at construction.
 */
using System;

namespace Jalvivex.ClientApi.Data
{
    public class Level1QuoteRequestedEventArgs : EventArgs
    {
        public Level1QuoteRequestedEventArgs(string ticker)
        {
            this.ticker = ticker;
        }

        public string Ticker
        {
            get { return ticker; }
        }

        private readonly string ticker;
    }
}
