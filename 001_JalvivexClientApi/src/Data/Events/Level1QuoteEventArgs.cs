using Jalvivex.Common.Transport.Tcp.Messages.Data;
using System;

namespace Jalvivex.ClientApi.Data.Events
{
    /// <summary>
    /// Event data carrying a level 1 quote.
    /// </summary>
    public class Level1QuoteEventArgs : EventArgs
    {
        public Level1QuoteEventArgs(Level1Quote level1Quote)
        {
            Level1Quote = level1Quote;
        }

        public Level1Quote Level1Quote { get; private set; }
    }
}
