/*
 * Exposes zoom in, zoom out and zoom reset as WPF ICommand objects.
 */
using System.Windows.Input;

namespace Jalvivex.ClientTerminal.Part.ChartFormSciChart
{
    public interface IChartControls
    {
        ICommand ZoomInCommand { get; }
        ICommand ZoomOutCommand { get; }
        ICommand ResetZoomCommand { get; }
    }
}
