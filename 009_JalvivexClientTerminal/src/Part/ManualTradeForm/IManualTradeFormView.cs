/*
 * A satellite-form view that hands out its embedded manual trade control through that control's
 * view interface.
 */
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Part.ManualTradeControl;

namespace Jalvivex.ClientTerminal.Part.ManualTradeForm
{
    public interface IManualTradeFormView : ISatelliteFormView
    {
        IManualTradeControlView GetManualTradeControl();
    }
}
