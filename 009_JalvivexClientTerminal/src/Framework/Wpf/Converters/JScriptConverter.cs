using System;
using System.Globalization;
using System.Windows.Data;
using NCalc;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Converters
{
    /// <summary>
    /// Converts bound values by evaluating the converter parameter as an expression: a single
    /// value is [value]; with a multi-binding the values are [values0], [values1] and so on.
    /// </summary>
    public class JScriptConverter : IValueConverter, IMultiValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            Convert(new[] { value }, targetType, parameter, culture);

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var expression = new Expression((string)parameter);
            expression.Parameters["value"] = values.Length > 0 ? values[0] : null;
            for (var i = 0; i < values.Length; i++)
                expression.Parameters["values" + i] = values[i];
            return expression.Evaluate();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
