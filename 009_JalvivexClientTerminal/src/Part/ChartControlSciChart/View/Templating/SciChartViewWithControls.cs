/*
 * Gives the chart view zoom-in, zoom-out and reset-zoom commands, each acting on the items panel
 * found in the control template. The commands are built in OnApplyTemplate, so the properties
 * return null until the template has been applied.
 */
using System.Windows;
using System.Windows.Input;

using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Commands;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Templating
{
    public class SciChartViewWithControls : TemplatableSciChartView, ChartFormSciChart.IChartControls
    {
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // This must follow base.OnApplyTemplate, because that call looks up the template part
            // that ItemsPanel returns.
            CreateCommands(ItemsPanel);
        }

        #region Zoom commands

        private ICommand zoomInCommand;
        private ICommand zoomOutCommand;
        private ICommand resetZoomCommand;

        /// <summary>
        /// Every call replaces all three commands, so a reapplied template gets commands bound to
        /// the new panel.
        /// </summary>
        private void CreateCommands(FrameworkElement itemsPanel)
        {
            zoomInCommand = new ZoomInCommand(itemsPanel);
            zoomOutCommand = new ZoomOutCommand(itemsPanel);
            resetZoomCommand = new ResetZoomCommand(itemsPanel);
        }

        /// <summary>
        /// This returns null until OnApplyTemplate has run.
        /// </summary>
        public ICommand ZoomInCommand
        {
            get { return zoomInCommand; }
        }

        public ICommand ZoomOutCommand
        {
            get { return zoomOutCommand; }
        }

        public ICommand ResetZoomCommand
        {
            get { return resetZoomCommand; }
        }

        #endregion
    }
}
