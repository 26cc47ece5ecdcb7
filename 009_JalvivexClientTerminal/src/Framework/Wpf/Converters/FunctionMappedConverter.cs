/*
 * Wraps a pair of delegates as an IValueConverter, so converters can be built from lambdas in
 * code. Only the bound value reaches the delegates; target type, parameter and culture are dropped
 * in both directions.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Converters
{
    public class FunctionMappedConverter : IValueConverter
    {
        private readonly Func<object, object> convert;
        private readonly Func<object, object> convertBack;

        public FunctionMappedConverter(Func<object, object> convert, Func<object, object> convertBack)
        {
            this.convert = convert;
            this.convertBack = convertBack;
        }

        /// <summary>
        /// With a single delegate, ConvertBack throws NotSupportedException on every call.
        /// </summary>
        public FunctionMappedConverter(Func<object, object> convert)
            : this(convert, ConvertBackNotSupported)
        {
        }

        private static object ConvertBackNotSupported(object unused)
        {
            throw new NotSupportedException();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return convert(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return convertBack(value);
        }
    }
}
