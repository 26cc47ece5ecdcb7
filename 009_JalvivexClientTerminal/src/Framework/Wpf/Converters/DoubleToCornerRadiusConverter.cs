/*
 * A WPF binding converter: a double becomes a CornerRadius with all four corners equal, and
 * converting back reads the top-left corner.
 */
namespace Jalvivex.ClientTerminal.Framework.Wpf.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Turns a radius into a uniform CornerRadius and back.
    /// </summary>
    [ValueConversion(typeof(double), typeof(CornerRadius))]
    public class DoubleToCornerRadiusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => new CornerRadius((double)value);

        /// <summary>
        /// Only TopLeft is read, so a radius whose corners differ loses the other three.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => ((CornerRadius)value).TopLeft;
    }
}
