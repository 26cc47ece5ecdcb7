using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Jalvivex.ClientTerminal.Framework.Wpf;
using SciChart.Charting.Visuals;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Commands
{
    /// <summary>
    /// Zooms the chart whose template holds the items panel. The panels share one X range, so
    /// zooming the first panel's X axis zooms them all.
    /// </summary>
    public abstract class ChartZoomCommand : ICommand
    {
        protected ChartZoomCommand(FrameworkElement itemsPanel)
        {
            ItemsPanel = itemsPanel;
        }

        protected FrameworkElement ItemsPanel { get; }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public abstract void Execute(object parameter);

        protected void ZoomXBy(double fraction)
        {
            var surface = ItemsPanel.FindChild<SciChartSurface>();
            surface?.XAxes.FirstOrDefault()?.ZoomBy(fraction, fraction);
        }
    }

    /// <summary>Shows a tenth less at each end.</summary>
    public class ZoomInCommand : ChartZoomCommand
    {
        public ZoomInCommand(FrameworkElement itemsPanel) : base(itemsPanel) { }

        public override void Execute(object parameter) => ZoomXBy(-0.1);
    }

    /// <summary>Shows a tenth more at each end.</summary>
    public class ZoomOutCommand : ChartZoomCommand
    {
        public ZoomOutCommand(FrameworkElement itemsPanel) : base(itemsPanel) { }

        public override void Execute(object parameter) => ZoomXBy(0.1);
    }

    /// <summary>Returns the chart to the zoom its settings ask for.</summary>
    public class ResetZoomCommand : ChartZoomCommand
    {
        public ResetZoomCommand(FrameworkElement itemsPanel) : base(itemsPanel) { }

        public override void Execute(object parameter) => ((SciChartView)ItemsPanel.TemplatedParent)?.ViewModel.AutoZoom();
    }
}
