using System;
using System.Globalization;
using System.Windows.Data;
using NCalc;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Converters
{
    /// <summary>
    /// Converts a bound value by evaluating the converter parameter as an expression over [value].
    /// </summary>
    public class JScriptConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var expression = new Expression((string)parameter);
            expression.Parameters["value"] = value;
            return expression.Evaluate();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
