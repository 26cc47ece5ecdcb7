/*
 * Base for line-shaped annotation view models. After the shared setup from
 * AbstractAnnotationViewModel, the stroke is bound to the settings' LineColor through
 * ColorToSolidColorBrushConverter, and the thickness is bound two-way to LineThickness, so a
 * thickness changed on the chart is written back into the settings.
 */
using System;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils;
using Jalvivex.Common.Utils;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Line
{
	public abstract class AbstractLineAnnotationViewModel<TAnnotation> : AbstractAnnotationViewModel<TAnnotation>
		where TAnnotation : LineAnnotationBase, new()
	{
		protected AbstractLineAnnotationViewModel(AnnotationSettings annotationSettings,
			IPanelCoordinateValueProvider coordinateValueProvider, IPanelLayerContext context)
			: base(annotationSettings, coordinateValueProvider, context)
		{
		}

		protected override TAnnotation SetUpAnnotation(TAnnotation annotation)
		{
			annotation = base.SetUpAnnotation(annotation);
			// The path is a string literal, so renaming LineColor on the settings breaks this
			// binding without a compile error.
			annotation.SetBinding(LineAnnotationBase.StrokeProperty,
				new Binding("LineColor"){Source = AnnotationSettings, Converter = ColorToSolidColorBrushConverter});
			annotation.SetBinding(LineAnnotationBase.StrokeThicknessProperty,
				new Binding("LineThickness"){Source = AnnotationSettings, Mode = BindingMode.TwoWay});
			return annotation;
		}
	}
}
