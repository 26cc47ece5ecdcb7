/*
 * Declares an inherited attached string ValueFormatString, null by default. A format set on one
 * element flows down to its descendants in the element tree unless they set their own.
 */
using System.Windows;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils
{
    public class ValueFormatPropertyExtension
    {
        public static readonly DependencyProperty ValueFormatStringProperty =
            DependencyProperty.RegisterAttached(
                "ValueFormatString", typeof (string), typeof (ValueFormatPropertyExtension),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static void SetValueFormatString(UIElement element, string value)
        {
            element.SetValue(ValueFormatStringProperty, value);
        }

        public static string GetValueFormatString(UIElement element)
        {
            return (string) element.GetValue(ValueFormatStringProperty);
        }
    }
}
