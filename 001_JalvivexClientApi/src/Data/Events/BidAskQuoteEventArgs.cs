/*
 * Event payload pairing a bid/ask quote with its direction; both are set once in the constructor
 * and cannot be changed afterwards.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using System;

namespace Jalvivex.ClientApi.Data.Events
{
    public class BidAskQuoteEventArgs : EventArgs
    {
        public BidAskQuoteEventArgs(BidAskQuote quote, BidAskDirection direction)
        {
            Direction = direction;
            Quote = quote;
        }

        public BidAskQuote Quote { get; private set; }
        public BidAskDirection Direction { get; private set; }
    }
}
