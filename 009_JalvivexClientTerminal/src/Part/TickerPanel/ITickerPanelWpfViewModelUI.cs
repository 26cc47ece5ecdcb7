/*
 * UI-side calls on the ticker panel view model. UpdateTickerList is tagged IsAsync and takes
 * separate collections of added and removed instruments.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.TickerPanel {
  public interface ITickerPanelWpfViewModelUI {
    [IsAsync]
    void UpdateTickerList(ICollection<FinancialInstrument> added, ICollection<FinancialInstrument> removed);
    /// <summary>
    /// This member has no IsAsync tag, and the caller gets a bool back.
    /// </summary>
    bool UpdateFilterString(string filterString);
  }
}
