using Jalvivex.Common.Transport.Tcp.Messages.Data;
using System;

namespace Jalvivex.ClientApi.Data.Events
{
    /// <summary>
    /// Event data carrying a market print.
    /// </summary>
    public class MarketPrintEventArgs : EventArgs
    {
        public MarketPrintEventArgs(MarketPrint print)
        {
            Print = print;
        }

        public MarketPrint Print { get; private set; }
    }
}
