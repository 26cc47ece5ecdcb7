/*
 * Event data that wraps one PositionUnrealized value, fixed by the constructor and exposed
 * read-only.
 */
using System;
using Jalvivex.Risks.TraderState;

namespace Jalvivex.ClientApi.Exec
{
    public class PositionUnrealizedChangedEventArgs : EventArgs
    {
        private readonly PositionUnrealized unrealized;

        public PositionUnrealizedChangedEventArgs(PositionUnrealized unrealized)
        {
            this.unrealized = unrealized;
        }

        public PositionUnrealized Unrealized
        {
            get { return this.unrealized; }
        }
    }
}
