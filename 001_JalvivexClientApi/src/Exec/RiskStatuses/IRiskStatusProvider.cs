/*
 * Subscribes to risk status by market and trader or by segment trader state, raises
 * RiskStatusChanged, and is IDisposable.
 */
using System;
using Jalvivex.Config.Enums;
using Jalvivex.Risks.TraderState;

namespace Jalvivex.ClientApi.Exec.RiskStatuses
{

    public interface IRiskStatusProvider : IDisposable
    {
        void SubscribeOnTraderAndMarket(MajorMarkets market, string traderId, ISegmentTraderState sts);
        void SubscribeOnSts(ISegmentTraderState sts);

        event EventHandler<RiskStatusChangedEventArgs> RiskStatusChanged;
    }
}
