using System;
using Jalvivex.Risks.TraderState;

namespace Jalvivex.ClientApi.Exec
{
    /// <summary>
    /// Handle STS for any traderId.
    /// Created for GUI to subscribe for arbitraty STS
    /// </summary>
    public interface ISegmentTraderStateSubscriptionManager
    {
        /// <summary>
        /// Calls onSts with the segment trader state for the given trader id.
        /// </summary>
        void SubscribeOnSts(Action<ISegmentTraderState> onSts, string traderId);
    }
}
