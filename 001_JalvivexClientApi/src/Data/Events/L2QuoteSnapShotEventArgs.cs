using Jalvivex.Common.Transport.Tcp.Messages.Data;
using System;

namespace Jalvivex.ClientApi.Data.Events
{
    /// <summary>
    /// Event data carrying a level 2 snapshot.
    /// </summary>
    public class L2QuoteSnapShotEventArgs : EventArgs
    {
        public L2QuoteSnapShotEventArgs(L2QuoteSnapShot snapshot)
        {
            Snapshot = snapshot;
        }

        public L2QuoteSnapShot Snapshot { get; private set; }
    }
}
