/*
 * Passes the cursor's SeriesData to a ChartPanelViewModel data context. It also stops index and
 * argument range errors in mouse-move handling from escaping: they are logged, and the event is
 * left unhandled.
 */
using System;
using System.Windows;
using NLog;
using SciChart.Core.Utility.Mouse;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils
{
    public class SafeLabelsAllOverCursorModifier : LabelsAllOverCursorModifier
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        protected override void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other data context, or null, is ignored.
            var viewModel = e.NewValue as ChartPanelViewModel;
            if (viewModel != null)
            {
                viewModel.SeriesData = SeriesData;
            }
        }

        public override void OnModifierMouseMove(ModifierMouseArgs e)
        {
            try
            {
                base.OnModifierMouseMove(e);
            }
            catch (IndexOutOfRangeException ex)
            {
                logger.Warn<IndexOutOfRangeException>("Exception in LabelsAllOverCursorModifier.OnModifierMouseMove", ex);
                // Left unhandled so the event can still reach other modifiers.
                e.Handled = false;
            }
            catch (ArgumentOutOfRangeException ex)
            {
                logger.Warn<ArgumentOutOfRangeException>("Exception in LabelsAllOverCursorModifier.OnModifierMouseMove", ex);
                e.Handled = false;
            }
        }
    }
}
