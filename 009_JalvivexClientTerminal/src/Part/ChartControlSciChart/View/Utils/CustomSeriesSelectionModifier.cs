/*
 * Changes SciChart series selection in two ways. A mouse-up on a chart other than the master
 * clears every selection, while a master click reaches the base selection logic with keyboard
 * modifiers removed. Clearing also unselects the surface's annotations.
 */
using System.Diagnostics.CodeAnalysis;
using SciChart.Charting.ChartModifiers;
using SciChart.Core.Utility.Mouse;
using SciChart.Drawing;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils
{
    public class CustomSeriesSelectionModifier : SeriesSelectionModifier
    {
        public override void OnModifierMouseUp(ModifierMouseArgs e)
        {
            if (!MatchesExecuteOn(e.MouseButtons, this.ExecuteOn))
            {
                return;
            }
            ModifierMouseArgs eArgs;
            if (!e.IsMaster)
            {
                DeselectAll();
                e.Handled = true;
                return;
            }
            else
            {
                // The args are rebuilt with MouseModifier.None so the base treats the click as if
                // no modifier key were held. Point, buttons, delta and Handled all carry over.
                eArgs = new ModifierMouseArgs(e.MousePoint, e.MouseButtons, MouseModifier.None, e.Delta, e.IsMaster, e.Source)
                {
                    Handled = e.Handled
                };
            }
            base.OnModifierMouseUp(eArgs);
        }

        [SuppressMessage("ReSharper", "ForCanBeConvertedToForeach")]
        protected override void DeselectAll()
        {
            base.DeselectAll();
            for (var i = ParentSurface.Annotations.Count - 1; i >= 0; i--)
            {
                ParentSurface.Annotations[i].IsSelected = false;
            }
        }
    }
}
