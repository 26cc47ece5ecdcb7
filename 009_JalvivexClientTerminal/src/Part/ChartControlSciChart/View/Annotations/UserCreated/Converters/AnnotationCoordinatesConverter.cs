/*
 * A WPF value converter that maps the settings enum AnnotationCoordinates one-to-one onto
 * SciChart's AnnotationCoordinateMode and back, so a binding can carry the coordinate mode between
 * the two enums. Absolute, Relative, RelativeX and RelativeY map to members of the same name. Any
 * other value makes either direction throw InvalidOperationException instead of falling back to a
 * default.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Converters
{
    [ValueConversion(typeof(AnnotationCoordinates), typeof(AnnotationCoordinateMode))]
    public class AnnotationCoordinatesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast needs a boxed AnnotationCoordinates, so a null or differently
            // typed value throws before the switch is reached.
            var annotationCoordinates = ((AnnotationCoordinates)value);

            switch (annotationCoordinates)
            {
                case AnnotationCoordinates.Absolute:
                    return AnnotationCoordinateMode.Absolute;

                case AnnotationCoordinates.Relative:
                    return AnnotationCoordinateMode.Relative;

                case AnnotationCoordinates.RelativeX:
                    return AnnotationCoordinateMode.RelativeX;

                case AnnotationCoordinates.RelativeY:
                    return AnnotationCoordinateMode.RelativeY;

                default:
                    // This branch is reached only by an enum value outside the four named members,
                    // for example an integer cast to the enum.
                    throw new InvalidOperationException("Unsupported annotation coordinate type " + annotationCoordinates);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack reverses Convert exactly, so a value round-trips unchanged through the
            // binding.
            var annotationCoordinateMode = ((AnnotationCoordinateMode)value);

            switch (annotationCoordinateMode)
            {
                case AnnotationCoordinateMode.Absolute:
                    return AnnotationCoordinates.Absolute;

                case AnnotationCoordinateMode.Relative:
                    return AnnotationCoordinates.Relative;

                case AnnotationCoordinateMode.RelativeX:
                    return AnnotationCoordinates.RelativeX;

                case AnnotationCoordinateMode.RelativeY:
                    return AnnotationCoordinates.RelativeY;

                default:
                    throw new InvalidOperationException("Unsupported annotation coordinate mode " + annotationCoordinateMode);
            }
        }
    }
}
