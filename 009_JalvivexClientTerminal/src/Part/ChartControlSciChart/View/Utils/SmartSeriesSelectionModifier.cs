using System.Diagnostics.CodeAnalysis;
using System.Windows;
using JetBrains.Annotations;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Utility.Mouse;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils
{
    /// <summary>
    /// <see cref="SmartSeriesSelectionModifier"/> allows the user to click and select renderable series.
    /// </summary>
    /// <remarks>
    /// This variation of SeriesSelectionModifier is smart enough to ignore mouse down not ment to be a click.
    /// </remarks>
    public class SmartSeriesSelectionModifier : SafeSeriesSelectionModifier
    {
        /// <summary>
        /// Stored on each mouse down so the mouse up can tell a click from a drag.
        /// </summary>
        private System.Windows.Point lastMouseDownPoint;

        public override void OnModifierMouseDown(ModifierMouseArgs e)
        {
            lastMouseDownPoint = e.MousePoint;
            base.OnModifierMouseDown(e);
        }

        public override void OnModifierMouseUp(ModifierMouseArgs e)
        {
            // Moving more than 2 pixels counts as a drag, such as a pan, and selects nothing.
            if((e.MousePoint - lastMouseDownPoint).Length > 2.0)
            {
                return;
            }
            base.OnModifierMouseUp(e);
        }
    }
}
