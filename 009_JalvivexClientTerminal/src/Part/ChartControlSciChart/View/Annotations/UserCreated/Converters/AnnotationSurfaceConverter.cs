/*
 * Converts between the settings enum AnnotationSurface and SciChart's AnnotationCanvas in both
 * directions. It maps AboveChart, BelowChart and YAxis to the value of the same name. Any other
 * value throws InvalidOperationException, so a new surface or canvas needs a case in both methods.
 */
using System;
using System.Globalization;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Converters
{
    [System.Windows.Data.ValueConversion(typeof(AnnotationSurface), typeof(AnnotationCanvas))]
    public class AnnotationSurfaceConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws InvalidCastException for a non-AnnotationSurface value, and
            // NullReferenceException for null, because null cannot be unboxed to an enum.
            var surface = (AnnotationSurface)value;
            switch (surface)
            {
                case AnnotationSurface.AboveChart:
                    return AnnotationCanvas.AboveChart;
                case AnnotationSurface.BelowChart:
                    return AnnotationCanvas.BelowChart;
                case AnnotationSurface.YAxis:
                    return AnnotationCanvas.YAxis;
                default:
                    throw new InvalidOperationException("Unsupported annotation surface type " + surface.ToString());
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The same rules apply on the way back: the value must be a boxed AnnotationCanvas.
            var canvas = (AnnotationCanvas)value;
            switch (canvas)
            {
                case AnnotationCanvas.AboveChart:
                    return AnnotationSurface.AboveChart;
                case AnnotationCanvas.BelowChart:
                    return AnnotationSurface.BelowChart;
                case AnnotationCanvas.YAxis:
                    return AnnotationSurface.YAxis;
                default:
                    throw new InvalidOperationException("Unsupported annotation canvas type " + canvas.ToString());
            }
        }
    }
}
