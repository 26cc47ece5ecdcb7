/*
 * UI-side contract of the main control view model. The market state, account parameter and
 * execution server calls are marked IsAsync, while ClearViewModels is not.
 */
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.Config.Enums;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.MainControl
{
    public interface IMainControlViewModelUI
    {
        [IsAsync]
        void UpdateMarketState(MarketTraderStateModel model);
        [IsAsync]
        void UpdateAccountParameters(AccountParametersModel model);
        [IsAsync]
        void VerifyExecutionServer(MajorMarkets market, string executionServer);
        void ClearViewModels();
        
    }
}
