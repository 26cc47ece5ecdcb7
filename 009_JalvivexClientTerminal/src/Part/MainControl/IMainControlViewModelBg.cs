/*
 * Background-side contract of the main control view model. It updates trader state and account
 * parameters for each market, handles execution server and trading parameter changes, and accepts
 * a newly added segment trader state. None of its methods are marked IsAsync.
 */
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientApi.Users;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Config.Enums;
using Jalvivex.Risks.TraderState;

namespace Jalvivex.ClientTerminal.Part.MainControl
{
    public interface IMainControlViewModelBg
    {
        void UpdateMarketTraderStateControl(ISegmentTraderState segmentTraderState);
        void UpdateAccountParametersControl(MajorMarkets market);
        void OnExecutionServerChanged(object sender, ExecutionServerInfoArgs args);
        void OnTraderParametersChanged(object sender, ParametersChangedEventArgs<ImmutableTradingParameters> args);
        void OnSegmentTraderStateAdded(ISegmentTraderState segmentTraderState);
    }
}
