/*
 * Translates in a multi-binding between a toolbox ChartMode and a pair made of an annotation type
 * and a mouse interaction mode. Convert reads the pair and picks one ChartMode. ConvertBack splits
 * a ChartMode back into the pair, giving a null annotation type for Select, Zoom and Pan. Both
 * directions use the same four annotation types, so a mode produced by ConvertBack converts back
 * to itself.
 */
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View;
using SciChart.Charting.Visuals.Annotations;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Jalvivex.ClientTerminal.Part.ChartToolboxControl
{
    /// <summary>
    /// Instances of this class represent following nuance:
    ///
    /// - when changed chartMode by clicking buttons - we should apply interactionMode and annotation to chart.
    /// - when changed interactionMode or annotation type (from some internal logic, e.g. after chart mode was set to AddLineArrow and line arrows was added to chart) - we shouldn't apply annotation to chart
    ///     (if so - app will enter infinity loop: LineArrow -> Line -> LineArrow -> Line ...)
    /// </summary>
    public class AnnotationTypeAndInteractionModeToChartModeConverter : IMultiValueConverter
    {
        /// <summary>
        /// Expects values[0] to be the annotation Type and values[1] the interaction mode. If
        /// values[1] is not a ChartMouseInteractionMode, the result is Undefined.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[1] is ChartMouseInteractionMode interactionMode)
            {
                switch (interactionMode)
                {
                    case ChartMouseInteractionMode.Select:
                        return ChartMode.Select;
                    case ChartMouseInteractionMode.Zoom:
                        return ChartMode.Zoom;
                    case ChartMouseInteractionMode.Pan:
                        return ChartMode.Pan;
                    case ChartMouseInteractionMode.Annotation:
                        // The type is compared for exact equality, so a subclass of one of these
                        // annotations does not match. A null or unlisted type breaks out of the
                        // switch and ends as Undefined.
                        var annotationType = values[0] as Type;
                        if (annotationType == typeof(LineArrowAnnotation))
                        {
                            return ChartMode.AddLineArrow;
                        }
                        else if (annotationType == typeof(LineAnnotation))
                        {
                            return ChartMode.AddLine;
                        }
                        else if (annotationType == typeof(BoxAnnotation))
                        {
                            return ChartMode.AddBox;
                        }
                        else if (annotationType == typeof(ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.HorizontalLine.CustomHorizontalLineAnnotation))
                        {
                            return ChartMode.AddHorizontalLine;
                        }
                        break;
                }
            }
            return ChartMode.Undefined;
        }

        /// <summary>
        /// Returns the pair in the order Convert reads it, annotation type first and interaction
        /// mode second. For example, AddBox yields { typeof(BoxAnnotation), Annotation }, which
        /// Convert maps back to AddBox.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            if (value is ChartMode mode)
            {
                switch (mode)
                {
                    case ChartMode.Select:
                        return new object[] { null, ChartMouseInteractionMode.Select };
                    case ChartMode.Zoom:
                        return new object[] { null, ChartMouseInteractionMode.Zoom };
                    case ChartMode.Pan:
                        return new object[] { null, ChartMouseInteractionMode.Pan };
                    case ChartMode.AddLineArrow:
                        return new object[] { typeof(LineArrowAnnotation), ChartMouseInteractionMode.Annotation };
                    case ChartMode.AddLine:
                        return new object[] { typeof(LineAnnotation), ChartMouseInteractionMode.Annotation };
                    case ChartMode.AddBox:
                        return new object[] { typeof(BoxAnnotation), ChartMouseInteractionMode.Annotation };
                    case ChartMode.AddHorizontalLine:
                        return new object[] { typeof(ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.HorizontalLine.CustomHorizontalLineAnnotation), ChartMouseInteractionMode.Annotation };
                }
            }
            // Undefined, any other ChartMode and a value that is not a ChartMode all fall back to
            // Zoom with no annotation type, whereas Convert reports Undefined in the matching
            // case.
            return new object[] { null, ChartMouseInteractionMode.Zoom };
        }
    }
}
