using Jalvivex.Common.Transport.Tcp.Messages;
using System;

namespace Jalvivex.ClientApi.Data.Events
{
    /// <summary>
    /// Event data carrying a prints history response.
    /// </summary>
    public class PrintsHistoryResponseEventArgs : EventArgs
    {
        public PrintsHistoryResponseEventArgs(PrintsHistoryResponse response)
        {
            Response = response;
        }

        public PrintsHistoryResponse Response { get; private set; }
    }
}
