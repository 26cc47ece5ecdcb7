using Jalvivex.Common.Transport.Tcp.Messages.Data;
using System;

namespace Jalvivex.ClientApi.Data.Events
{
    /// <summary>
    /// Event data carrying a level 2 update.
    /// </summary>
    public class L2QuoteUpdateEventArgs : EventArgs
    {
        public L2QuoteUpdateEventArgs(L2QuoteUpdateCache update)
        {
            Update = update;
        }

        public L2QuoteUpdateCache Update { get; private set; }
    }
}
