/*
 * Supplies horizontal line annotations backed by LabelledLineAnnotationSettings; new settings get
 * relative X coordinates from 0 to 1, which stretches the line across the whole chart width.
 */
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Line;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.HorizontalLine
{
	public class HorizontalLineAnnotationProvider : AbstractAnnotationProvider<LabelledLineAnnotationSettings,
		CustomHorizontalLineAnnotation, HorizontalLineAnnotationViewModel>
	{
		public HorizontalLineAnnotationProvider(IAnnotationProviderAggregator aggregator) : base(aggregator)
		{
		}

		protected override void SetUpSettings(LabelledLineAnnotationSettings annotationSettings)
		{
			// Base defaults are applied first so these coordinate values override them.
			base.SetUpSettings(annotationSettings);
			annotationSettings.Coordinates = AnnotationCoordinates.RelativeX;
			annotationSettings.X1 = 0;
			annotationSettings.X2 = 1;
		}
	}
}
