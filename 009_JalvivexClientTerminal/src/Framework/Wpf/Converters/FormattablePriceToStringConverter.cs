/*
 * Formats a FormattablePrice as text with its own format string and invariant culture, for both
 * WPF bindings and common row cells.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Part.CommonRowControl;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Converters
{
    public class FormattablePriceToStringConverter : IValueConverter, ICommonRowPropertyValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, parameter);
        }
        public object Convert(object value, object parameter)
        {
            var price = (FormattablePrice)value;
            // A parameter that is not a string becomes null, so a missing price then converts to
            // null rather than the empty default.
            return this.Convert(price, parameter as string);
        }
        public string Convert(FormattablePrice price, string nullValue = "")
        {
            if (!price.Price.HasValue)
                return nullValue;
            // The binding's culture is ignored, so separators stay invariant.
            return price.Price.Value.ToString(price.Format, CultureInfo.InvariantCulture);
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
