/*
 * A rollover modifier whose mouse-move goes through SafeModifierUtil, so an
 * IndexOutOfRangeException is logged and leaves the event unhandled.
 */
using SciChart.Charting.ChartModifiers;
using SciChart.Core.Utility.Mouse;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils
{
    public class SafeRolloverModifier : RolloverModifier
    {
        public override void OnModifierMouseMove(ModifierMouseArgs e)
        {
            SafeModifierUtil.SecureMouseHandler(e, base.OnModifierMouseMove);
        }
    }
}
