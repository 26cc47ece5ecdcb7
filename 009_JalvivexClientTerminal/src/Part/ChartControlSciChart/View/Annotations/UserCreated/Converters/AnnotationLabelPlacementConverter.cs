/*
 * A WPF value converter that translates the settings enum AnnotationLabelPlacement to SciChart's
 * LabelPlacement and back, so a binding can carry label placement between the two. Auto, Axis,
 * Bottom, BottomLeft, BottomRight, Left, Right, Top, TopLeft and TopRight each map to the member
 * with the same name. Both directions throw InvalidOperationException for any value without a
 * case, so an enum member added on one side but not here fails at conversion time rather than
 * being silently replaced.
 */
using System;
using System.CodeDom;
using System.Globalization;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.HorizontalLine;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Converters
{
    [ValueConversion(typeof(AnnotationLabelPlacement), typeof(LabelPlacement))]
    public class AnnotationLabelPlacementConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast requires a boxed AnnotationLabelPlacement, so a null value or any
            // other type throws before the switch runs.
            var placement = (AnnotationLabelPlacement)value;
            switch (placement)
            {
                case AnnotationLabelPlacement.Auto:
                    return LabelPlacement.Auto;
                case AnnotationLabelPlacement.Axis:
                    return LabelPlacement.Axis;
                case AnnotationLabelPlacement.Bottom:
                    return LabelPlacement.Bottom;
                case AnnotationLabelPlacement.BottomLeft:
                    return LabelPlacement.BottomLeft;
                case AnnotationLabelPlacement.BottomRight:
                    return LabelPlacement.BottomRight;
                case AnnotationLabelPlacement.Left:
                    return LabelPlacement.Left;
                case AnnotationLabelPlacement.Right:
                    return LabelPlacement.Right;
                case AnnotationLabelPlacement.Top:
                    return LabelPlacement.Top;
                case AnnotationLabelPlacement.TopLeft:
                    return LabelPlacement.TopLeft;
                case AnnotationLabelPlacement.TopRight:
                    return LabelPlacement.TopRight;
                default:
                    // Only values outside the ten listed members land here, for example a raw
                    // integer cast to the enum.
                    throw new InvalidOperationException("Unsupported annotation label placement type " + placement);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This mirrors Convert case for case, so converting a placement and converting it back
            // yields the original value.
            var labelPlacement = (LabelPlacement)value;
            switch (labelPlacement)
            {
                case LabelPlacement.Auto:
                    return AnnotationLabelPlacement.Auto;
                case LabelPlacement.Axis:
                    return AnnotationLabelPlacement.Axis;
                case LabelPlacement.Bottom:
                    return AnnotationLabelPlacement.Bottom;
                case LabelPlacement.BottomLeft:
                    return AnnotationLabelPlacement.BottomLeft;
                case LabelPlacement.BottomRight:
                    return AnnotationLabelPlacement.BottomRight;
                case LabelPlacement.Left:
                    return AnnotationLabelPlacement.Left;
                case LabelPlacement.Right:
                    return AnnotationLabelPlacement.Right;
                case LabelPlacement.Top:
                    return AnnotationLabelPlacement.Top;
                case LabelPlacement.TopLeft:
                    return AnnotationLabelPlacement.TopLeft;
                case LabelPlacement.TopRight:
                    return AnnotationLabelPlacement.TopRight;
                default:
                    // This branch is hit for any LabelPlacement member or value not listed above.
                    throw new InvalidOperationException("Unsupported sci chart annotation label placement type " + labelPlacement);
            }
        }
    }
}
