/*
 * Ties a SciChart box's border colour, border thickness, fill and corner radius to its settings
 * object through WPF bindings. The shared base setup runs first, and then each box property gets
 * one binding with a converter from the stored value to the WPF type.
 */
using System.Windows.Data;
using Jalvivex.ClientTerminal.Framework.Wpf.Converters;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Box
{
    public class BoxAnnotationViewModel : AbstractAnnotationViewModel<BoxAnnotation>
    {
        /// <summary>
        /// Static, so every box view model shares the same two converter instances.
        /// </summary>
        private static readonly DoubleToCornerRadiusConverter doubleToCornerRadiusConverter = new DoubleToCornerRadiusConverter();
        private static readonly WidthToThicknessConverter doubleToThicknessConverter = new WidthToThicknessConverter { Element = ThicknessElement.All };

        public BoxAnnotationViewModel(AnnotationSettings annotationSettings, IPanelCoordinateValueProvider coordinateValueProvider, IPanelLayerContext context)
            : base(annotationSettings, coordinateValueProvider, context)
        {

        }

        protected override BoxAnnotation SetUpAnnotation(BoxAnnotation annotation)
        {
            // The base setup runs first so the box bindings are added to an annotation that the
            // base class has already configured.
            annotation = base.SetUpAnnotation(annotation);

            annotation.SetBinding(System.Windows.Controls.Control.BorderBrushProperty,
                 new Binding("LineColor")
                 {
                     Source = AnnotationSettings,
                     Converter = ColorToSolidColorBrushConverter
                 });

            // Only this binding is TwoWay: a thickness change on the box is written back to
            // LineThickness through the converter. The other bindings keep their default mode.
            annotation.SetBinding(System.Windows.Controls.Control.BorderThicknessProperty,
                 new Binding("LineThickness")
                 {
                     Source = AnnotationSettings,
                     Mode = BindingMode.TwoWay,
                     Converter = doubleToThicknessConverter
                 });

            // The fill uses the same colour-to-brush converter as the border, fed from
            // BackgroundColor.
            annotation.SetBinding(System.Windows.Controls.Control.BackgroundProperty,
                 new Binding("BackgroundColor")
                 {
                     Source = AnnotationSettings,
                     Converter = ColorToSolidColorBrushConverter
                 });

            // The stored double becomes a WPF CornerRadius through the shared converter.
            annotation.SetBinding(BoxAnnotation.CornerRadiusProperty,
                 new Binding("CornerRadius")
                 {
                     Source = AnnotationSettings,
                     Converter = doubleToCornerRadiusConverter
                 });

            return annotation;
        }
    }
}
