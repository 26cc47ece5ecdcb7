/*
 * A satellite-form view that hands out its embedded replace order control through that control's
 * view interface.
 */
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Part.ReplaceOrderControl;

namespace Jalvivex.ClientTerminal.Part.ReplaceOrderForm
{
    public interface IReplaceOrderFormView : ISatelliteFormView
    {
        IReplaceOrderControlView GetReplaceOrderControl();
    }
}
