/*
 * Maps a boolean setting to an annotation layer: true places annotations above the chart, false
 * places them below, and ConvertBack reverses the mapping.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.TickerDisplay;

[ValueConversion(typeof (bool), typeof (AnnotationCanvas))]
public class SettingsCanvasConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The value must unbox as a bool, so a null or any other type throws instead of falling
        // back to a layer.
        return (bool)value ? AnnotationCanvas.AboveChart : AnnotationCanvas.BelowChart;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return (AnnotationCanvas)value == AnnotationCanvas.AboveChart;
    }
}
