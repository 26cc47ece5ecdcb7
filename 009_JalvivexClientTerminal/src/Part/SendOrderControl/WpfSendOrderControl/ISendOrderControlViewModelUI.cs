/*
 * Calls that other code makes on the send order view model. All five members are tagged IsAsync
 * and return void, so a caller gets no result back from any of them.
 */
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using System;

namespace Jalvivex.ClientTerminal.Part.SendOrderControl.WpfSendOrderControl {
  public interface ISendOrderControlViewModelUI {
    [IsAsync]
    void HandleLinkChanged();
    [IsAsync]
    void HandleAccountChanged();
    [IsAsync]
    void HandleOrderTypeChanged();
    [IsAsync]
    void UpdateEasyToBorrow();
    [IsAsync]
    void DoActionInResolver(Action action);
  }
}
