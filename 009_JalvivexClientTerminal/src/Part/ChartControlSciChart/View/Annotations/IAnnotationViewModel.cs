/*
 * Gives access to the SciChart annotation object behind a view model; the other annotation view
 * model interfaces extend this one.
 */
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations
{
    public interface IAnnotationViewModel
    {
        IAnnotation Annotation { get; }
    }
}
