/*
 * Event data carrying the trader state a registry created or is removing.
 */
using System;

namespace Jalvivex.Risks.TraderState
{
    public class TraderStateRegistryEventArgs<T> : EventArgs where T : IReadonlyTraderState
    {
        public TraderStateRegistryEventArgs(T sts)
        {
            TraderState = sts;
        }

        public T TraderState { get; }
    }
}
