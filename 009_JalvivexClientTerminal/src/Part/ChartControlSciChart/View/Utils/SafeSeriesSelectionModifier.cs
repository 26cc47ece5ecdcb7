/*
 * Adds the IndexOutOfRangeException guard to the mouse-up of CustomSeriesSelectionModifier,
 * covering its deselect and modifier-stripping steps: the error is logged and the event left
 * unhandled.
 */
using System.Windows;
using System.Windows.Controls;
using JetBrains.Annotations;
using NLog;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Utility.Mouse;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils
{
    public class SafeSeriesSelectionModifier : CustomSeriesSelectionModifier
    {
		public override void OnModifierMouseUp(ModifierMouseArgs e)
        {
		    SafeModifierUtil.SecureMouseHandler(e, base.OnModifierMouseUp);
		}
    }
}
