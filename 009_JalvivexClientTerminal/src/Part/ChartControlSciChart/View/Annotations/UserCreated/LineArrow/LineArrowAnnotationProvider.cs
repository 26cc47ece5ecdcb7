/*
 * Pairs SciChart's LineArrowAnnotation with plain AnnotationSettings and
 * LineArrowAnnotationViewModel, so arrow annotations use the generic settings type and get the
 * same line colour and thickness bindings as plain lines; creation is inherited from
 * AbstractAnnotationProvider.
 */
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils;
using Jalvivex.Common.Utils;
using SciChart.Charting.Visuals.Annotations;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Line;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.LineArrow
{
	public class LineArrowAnnotationProvider : AbstractAnnotationProvider<AnnotationSettings, LineArrowAnnotation, LineArrowAnnotationViewModel>
	{
		public LineArrowAnnotationProvider(IAnnotationProviderAggregator aggregator) : base(aggregator)
		{
		}
	}
}
