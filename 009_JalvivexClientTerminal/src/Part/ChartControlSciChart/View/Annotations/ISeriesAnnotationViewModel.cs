/*
 * An annotation view model that is also tied to one series view model, exposed read-only.
 */
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations
{
    public interface ISeriesAnnotationViewModel : IAnnotationViewModel
    {
        ISeriesViewModel Series { get; }
    }
}
