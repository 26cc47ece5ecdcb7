/*
 * Adds keyboard zoom to the chart view. Plus or numpad Add zooms in, minus or numpad Subtract
 * zooms out, and Escape resets the zoom, each only when no modifier key is held. Escape is ignored
 * in annotation mode. The view is made focusable and grabs focus on any mouse press, so the
 * preview key events reach it after a click on the chart.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Templating
{
    public class SciChartViewWithHotkeys : SciChartViewWithControls
    {
        /// <summary>
        /// Focusable and IsTabStop are overridden to default to true for this type only, because a
        /// control without keyboard focus gets no key events.
        /// </summary>
        static SciChartViewWithHotkeys()
        {
            FocusableProperty.OverrideMetadata(typeof(SciChartViewWithHotkeys), new FrameworkPropertyMetadata(true));
            IsTabStopProperty.OverrideMetadata(typeof(SciChartViewWithHotkeys), new FrameworkPropertyMetadata(true));
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Keyboard.Modifiers is read here instead of data from the event, so a key held with
            // Ctrl, Shift or Alt falls through to the base handler.
            if (Keyboard.Modifiers == ModifierKeys.None)
            {
                if (e.Key == Key.OemPlus || e.Key == Key.Add)
                {
                    // This relies on OnApplyTemplate having created the commands, because the
                    // properties are null before that.
                    ZoomInCommand.Execute(null);
                    e.Handled = true;
                    return;
                }
            }
            if (Keyboard.Modifiers == ModifierKeys.None)
            {
                if (e.Key == Key.OemMinus || e.Key == Key.Subtract)
                {
                    ZoomOutCommand.Execute(null);
                    e.Handled = true;
                    return;
                }
            }
            // In annotation mode Escape is not used for zooming, so it passes on to the base
            // handler and the rest of the chart.
            if (this.MouseInteractionMode != ChartMouseInteractionMode.Annotation
                && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (e.Key == Key.Escape)
                {
                    ResetZoomCommand.Execute(null);
                    e.Handled = true;
                    return;
                }
            }
            // Only keys not handled above reach the base implementation; handled ones return early
            // with e.Handled set.
            base.OnPreviewKeyDown(e);
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // Focus is taken before the base handler runs, so the following key presses are routed
            // to this view.
            this.Focus();
            base.OnPreviewMouseDown(e);
        }
    }
}
