/*
 * Carries one NYSEImbalanceUpdate to event handlers; only the constructor sets the property.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using System;

namespace Jalvivex.ClientApi.Data.Events
{
    /// <summary>
    /// Event data carrying an imbalance update.
    /// </summary>
    public class ImbalanceUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// The update is stored as given, null included.
        /// </summary>
        public ImbalanceUpdateEventArgs(NYSEImbalanceUpdate imbalanceUpdate)
        {
            ImbalanceUpdate = imbalanceUpdate;
        }

        public NYSEImbalanceUpdate ImbalanceUpdate { get; private set; }
    }
}
