/*
 * Formats a FormattableSize as invariant-culture text for WPF bindings and common row cells,
 * choosing between a whole-number format and a trimmed-decimal format.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Part.CommonRowControl;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Converters
{
    public class FormattableSizeToStringConverter : IValueConverter, ICommonRowPropertyValueConverter
    {
        private const string IntegerSizeFormat = "F0";
        /// <summary>
        /// Allows up to fifteen decimals and drops trailing zeros, so 2.500 prints as "2.5" and 3.0
        /// as "3".
        /// </summary>
        private const string DecimalSizeFormat = "0.###############";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return this.Convert(value, parameter);
        }

        public object Convert(object value, object parameter)
        {
            var size = (FormattableSize)value;
            // A parameter that is not a string gives a null nullValue, so a missing size then
            // converts to null.
            return this.Convert(size, parameter as string);
        }

        public string Convert(FormattableSize size, string nullValue = "")
        {
            if (!size.Size.HasValue)
                return nullValue;
            // Only zero decimal places selects F0, which rounds 2.6 to "3"; any other count uses
            // the trimmed format without applying that count.
            if (size.OptionalDecimalPlaces == 0)
                return size.Size.Value.ToString(IntegerSizeFormat, CultureInfo.InvariantCulture);
            return  size.Size.Value.ToString(DecimalSizeFormat, CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
