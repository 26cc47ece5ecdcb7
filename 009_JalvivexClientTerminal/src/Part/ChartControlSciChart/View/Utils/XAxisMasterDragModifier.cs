using SciChart.Charting.ChartModifiers;
using SciChart.Core.Utility.Mouse;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils
{
    /// <summary>
    /// Subclass of <see cref="XAxisDragModifier"/> that only works for "master" charts
    /// </summary>
    public class XAxisMasterDragModifier : XAxisDragModifier
    {
        public override void OnModifierMouseDown(ModifierMouseArgs e)
        {
            // Follower charts ignore mouse down, so axis dragging starts from the master chart
            // only.
            if (!e.IsMaster)
            {
                return;
            }
            base.OnModifierMouseDown(e);
        }
    }
}
