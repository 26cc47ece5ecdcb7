/*
 * UI-side calls of the trader parameters editor. Only SetupTraderParametersViewModel, which takes
 * immutable trading parameters, is tagged IsAsync.
 */
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.TraderParametersEditControl {
  public interface ITraderParametersEditControlViewModelUI {
    void CloseWindow();
    [IsAsync]
    void SetupTraderParametersViewModel(ImmutableTradingParameters parameters);
    void RefreshCanExecuteApply(bool isNowApplying);
  }
}
