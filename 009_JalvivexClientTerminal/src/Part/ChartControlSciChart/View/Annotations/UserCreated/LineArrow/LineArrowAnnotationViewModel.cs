/*
 * Closes the generic line annotation view model over SciChart's LineArrowAnnotation without adding
 * behaviour, so an arrow annotation gets exactly the stroke and thickness bindings of a plain
 * line; the constructor only forwards its arguments.
 */
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Line;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils;
using Jalvivex.Common.Utils;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.LineArrow
{
    public class LineArrowAnnotationViewModel : AbstractLineAnnotationViewModel<LineArrowAnnotation>
	{
		public LineArrowAnnotationViewModel(AnnotationSettings annotationSettings,
			IPanelCoordinateValueProvider coordinateValueProvider, IPanelLayerContext context)
			: base(annotationSettings, coordinateValueProvider, context)
		{
		}
	}
}
