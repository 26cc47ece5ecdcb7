/*
 * Sets up every label added to a CustomHorizontalLineAnnotation. Its axis label style comes from
 * the annotation's LabelStyle property. Its Z-index comes from a one-way multi-binding over the
 * annotation's ZIndex and its annotation canvas, passed through SurfaceAwareZIndexConverter. The
 * annotation watches its own AnnotationLabels collection from the constructor on and acts only on
 * Add notifications, so labels arriving through any other collection action are not set up.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Converters;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.HorizontalLine
{
	public static class AnnotationLabelUtil
	{
		private static readonly SurfaceAwareZIndexConverter zIndexConverter = new SurfaceAwareZIndexConverter();

		public static AnnotationLabel SetUpAnnotationLabel(this LineAnnotationWithLabelsBase annotation,
			AnnotationLabel label, DependencyProperty labelStyleProperty)
		{
			// The path is the property's registered name, so the property must be registered on
			// the annotation's own type under that name; for CustomHorizontalLineAnnotation that
			// is LabelStyle.
			label.SetBinding(AnnotationLabel.AxisLabelStyleProperty,
				new Binding(labelStyleProperty.Name){Source = annotation});
			MultiBinding zIndexBinding = new MultiBinding {Converter = zIndexConverter, Mode = BindingMode.OneWay};
			zIndexBinding.Bindings.Add(new Binding {Source = annotation, Path = new PropertyPath(Panel.ZIndexProperty)});
			zIndexBinding.Bindings.Add(new Binding
				{Source = annotation, Path = new PropertyPath(AnnotationBase.AnnotationCanvasProperty)});
			label.SetBinding(Panel.ZIndexProperty, zIndexBinding);
			return label;
		}
	}

	public class CustomHorizontalLineAnnotation : HorizontalLineAnnotation
	{
		public static readonly DependencyProperty LabelStyleProperty = DependencyProperty.Register("LabelStyle",
			typeof (Style), typeof (CustomHorizontalLineAnnotation), new PropertyMetadata(null));

		public CustomHorizontalLineAnnotation()
		{
			AnnotationLabels.CollectionChanged += AnnotationLabelsOnCollectionChanged;
		}

		private void AnnotationLabelsOnCollectionChanged(object sender,
			System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
			{
				foreach (AnnotationLabel label in e.NewItems)
				{
					this.SetUpAnnotationLabel(label, LabelStyleProperty);
				}
			}
		}

		public Style LabelStyle
		{
			get { return (Style) GetValue(LabelStyleProperty); }
			set { SetValue(LabelStyleProperty, value); }
		}
	}
}
