/*
 * Replaces a null or empty string with "...". A non-string value also becomes "..." because the
 * as-cast yields null. Whitespace-only text is passed through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Converters
{
    public class NullOrEmptyStringToEllipsisConverter : IValueConverter
    {
        public const string Ellipsis = "...";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            var str = value as string;
            return !string.IsNullOrEmpty(str) ? str : Ellipsis;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
