/*
 * UI-side calls for level 2, both flagged IsAsync: raise the update notice and react to a ticker
 * change.
 */
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
    public interface IDynamicLevel2ControlViewModelUI
    {
        [IsAsync]
        void RaiseUpdatedInUi();

        [IsAsync]
        void OnTickerChangedEvent();
    }
}
