/*
 * Supplies the box-annotation types to the generic annotation provider: its settings, the SciChart
 * BoxAnnotation and its view model. The base class does all of the work.
 */
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Box
{
    public class BoxAnnotationProvider : AbstractAnnotationProvider<BoxAnnotationSettings, BoxAnnotation, BoxAnnotationViewModel>
    {
        public BoxAnnotationProvider(IAnnotationProviderAggregator aggregator)
            : base(aggregator)
        {

        }

    }
}
