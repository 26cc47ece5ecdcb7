/*
 * Closes the generic line annotation view model over SciChart's LineAnnotation without adding
 * behaviour; the stroke and thickness bindings come from AbstractLineAnnotationViewModel, and the
 * constructor only forwards its arguments.
 */
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils;
using Jalvivex.Common.Utils;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Line
{
	public class LineAnnotationViewModel : AbstractLineAnnotationViewModel<LineAnnotation>
	{
		public LineAnnotationViewModel(AnnotationSettings annotationSettings,
			IPanelCoordinateValueProvider coordinateValueProvider, IPanelLayerContext context)
			: base(annotationSettings, coordinateValueProvider, context)
		{
		}
	}
}
