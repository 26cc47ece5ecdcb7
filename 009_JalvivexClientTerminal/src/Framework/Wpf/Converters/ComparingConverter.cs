/*
 * A one-way converter that compares the bound value with the converter parameter and reports the
 * outcome as a CompareResult. Anything that is not IComparable is treated as null, and null sorts
 * below every non-null value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using IComparable = System.IComparable;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Converters
{


    [ValueConversion(typeof(IComparable), typeof(CompareResult))]
    public class ComparingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            var comparableValue = value as IComparable;
            var comparableParameter = parameter as IComparable;

            // Two nulls compare Equal. A null value against a non-null parameter gives LessThan.
            if (comparableValue == null)
                return (comparableParameter == null ? CompareResult.Equal : CompareResult.LessThan);

            if (comparableParameter == null)
                return CompareResult.GreaterThan;
            
            // Built-in CompareTo throws ArgumentException when the types differ, so the parameter
            // must have the value's type. A XAML string parameter is not converted. For example,
            // value 5 with parameter 3 gives a positive result, which maps to GreaterThan.
            return ConvertIntToCompareResult(comparableValue.CompareTo(comparableParameter));
        }

        /// <summary>
        /// Only the sign of the CompareTo result matters, not its size.
        /// </summary>
        private CompareResult ConvertIntToCompareResult(int value) {
            if (value == 0)
                return CompareResult.Equal;
            if (value < 0)
                return CompareResult.LessThan;
            return CompareResult.GreaterThan;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }

}
