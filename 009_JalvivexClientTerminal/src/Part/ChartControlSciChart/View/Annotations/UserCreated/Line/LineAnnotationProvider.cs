/*
 * Pairs SciChart's LineAnnotation with plain AnnotationSettings and LineAnnotationViewModel; all
 * creation logic comes from AbstractAnnotationProvider.
 */
using SciChart.Charting.Visuals.Annotations;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Line
{
	public class LineAnnotationProvider : AbstractAnnotationProvider<AnnotationSettings, LineAnnotation, LineAnnotationViewModel>
	{
		public LineAnnotationProvider(IAnnotationProviderAggregator aggregator) : base(aggregator)
		{
		}
	}
}
