/*
 * Event data that pairs a localized result description with the id of the manual trade request it
 * answers. Both values are set once in the constructor.
 */
using System;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientApi.Exec
{
    public class ManualTradeResponseEventArgs : EventArgs
    {
        private readonly LocalizedString description;
        public LocalizedString Description
        {
            get { return this.description; }
        }

        private readonly Guid requestId;
        public Guid RequestId
        {
            get { return this.requestId; }
        }

        public ManualTradeResponseEventArgs(LocalizedString description, Guid requestId)
        {
            this.description = description;
            this.requestId = requestId;
        }
    }
}
