using System.Linq;
using System.Windows;
using Jalvivex.ClientTerminal.Framework.Wpf;
using Jalvivex.ClientTerminal.Framework.Wpf.Commands;
using SciChart.Charting.Visuals;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Commands
{
    /// <summary>
    /// Zooms the chart whose template holds the items panel. The panels share one X range, so
    /// zooming the first panel's X axis zooms them all.
    /// </summary>
    public abstract class ChartZoomCommand : SimpleDelegateCommand
    {
        protected ChartZoomCommand(CommandExecuteHandler execute) : base(execute) { }

        protected static void ZoomXBy(FrameworkElement itemsPanel, double fraction)
        {
            var surface = itemsPanel.FindChild<SciChartSurface>();
            surface?.XAxes.FirstOrDefault()?.ZoomBy(fraction, fraction);
        }
    }

    /// <summary>Shows a tenth less at each end.</summary>
    public class ZoomInCommand : ChartZoomCommand
    {
        public ZoomInCommand(FrameworkElement itemsPanel) : base((sender, parameter) => ZoomXBy(itemsPanel, -0.1)) { }
    }

    /// <summary>Shows a tenth more at each end.</summary>
    public class ZoomOutCommand : ChartZoomCommand
    {
        public ZoomOutCommand(FrameworkElement itemsPanel) : base((sender, parameter) => ZoomXBy(itemsPanel, 0.1)) { }
    }

    /// <summary>Returns the chart to the zoom its settings ask for.</summary>
    public class ResetZoomCommand : ChartZoomCommand
    {
        public ResetZoomCommand(FrameworkElement itemsPanel) : base((sender, parameter) => ((SciChartView)itemsPanel.TemplatedParent)?.ViewModel.AutoZoom()) { }
    }
}
