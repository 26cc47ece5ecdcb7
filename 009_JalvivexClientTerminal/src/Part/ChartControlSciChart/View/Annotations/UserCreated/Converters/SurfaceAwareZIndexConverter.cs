/*
 * Combines an annotation's z-index with its canvas. Below-chart annotations are lowered by 10000
 * so they sort beneath the others; for example, z-index 5 becomes -9995. ConvertBack throws, so
 * the converter only works one way.
 */
using System;
using System.Globalization;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Converters
{
    public class SurfaceAwareZIndexConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[0] must be a boxed int and values[1] a boxed AnnotationCanvas, or the casts
            // throw.
            int zIndex = (int)values[0];
            var surface = (AnnotationCanvas)values[1];

            if (surface == AnnotationCanvas.BelowChart)
                zIndex -= 10000;

            return zIndex;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
