/*
 * Background-side call of the trader parameters editor: a single Apply, tagged IsAsync.
 */
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.TraderParametersEditControl {
  public interface ITraderParametersEditControlViewModelBg {
    [IsAsync]
    void Apply();
  }
}
