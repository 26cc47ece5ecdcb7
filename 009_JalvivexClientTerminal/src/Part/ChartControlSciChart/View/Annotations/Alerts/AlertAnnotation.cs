/*
 * A horizontal line that spans the full chart width, since X1 = 0 and X2 = 1 in relative
 * coordinates, with its formatted label made public.
 */
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.HorizontalLine;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Alerts {
	public class AlertAnnotation : CustomHorizontalLineAnnotation {
		public AlertAnnotation() {
			X1 = 0;
			X2 = 1;
			CoordinateMode = AnnotationCoordinateMode.Relative;
		}

		public string PublicFormattedLabel => FormattedLabel;
	}
}
