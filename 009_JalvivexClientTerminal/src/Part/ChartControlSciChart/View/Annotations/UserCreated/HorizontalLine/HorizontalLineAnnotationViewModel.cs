/*
 * View model for a user-drawn horizontal line on a chart panel. It reuses the labelled-line base
 * setup and adds one step: stretching the line across the available width.
 */
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.HorizontalLine
{
    public class HorizontalLineAnnotationViewModel : AbstractLabelledLineAnnotationViewModel<CustomHorizontalLineAnnotation>
    {
        public HorizontalLineAnnotationViewModel(AnnotationSettings annotationSettings, IPanelCoordinateValueProvider coordinateValueProvider, IPanelLayerContext context) : base(annotationSettings, coordinateValueProvider, context)
        {
        }

        protected override CustomHorizontalLineAnnotation SetUpAnnotation(CustomHorizontalLineAnnotation annotation)
        {
            // Base setup runs first and its returned instance is kept, so the stretch applies to
            // that object.
            annotation = base.SetUpAnnotation(annotation);
            // Set after base setup so it is not overwritten.
            annotation.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            return annotation;
        }
    }
}
