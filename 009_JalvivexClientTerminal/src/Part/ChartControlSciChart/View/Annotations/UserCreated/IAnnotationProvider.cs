/*
 * Provider that, for the annotation types it supports, creates default settings from a type or
 * builds a view model from stored settings. Building uses the panel's coordinate provider and
 * layer context. The two Supports methods let a caller choose a provider before calling the
 * matching factory method.
 */
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated
{
    public interface IAnnotationProvider
    {
        bool SupportsSettings(IAnnotationSettings annotationSettings);
        IAnnotationViewModel GetAnnotation(IAnnotationSettings annotationSettings, IPanelCoordinateValueProvider coordinateValueProvider, IPanelLayerContext context);

        bool SupportsAnnotation(System.Type annotationType);

        IAnnotationSettings CreateAnnotationSettings(System.Type annotationType);
    }
}
