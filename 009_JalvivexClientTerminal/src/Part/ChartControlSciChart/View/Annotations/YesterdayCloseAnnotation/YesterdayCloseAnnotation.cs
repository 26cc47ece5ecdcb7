/*
 * A horizontal line spanning the whole chart width, from X1 = 0 to X2 = 1 in relative coordinates,
 * whose Y is set by its view model.
 */
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.HorizontalLine;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.YesterdayCloseAnnotation
{
	public class YesterdayCloseAnnotation : CustomHorizontalLineAnnotation
	{
		public YesterdayCloseAnnotation()
		{
			X1 = 0;
			X2 = 1;
			CoordinateMode = AnnotationCoordinateMode.Relative;
		}
	}
}
