/*
 * Converters run in list order, and each one gets the same target type, parameter and culture;
 * with an empty list both directions return the value unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Converters
{
    /// <summary>
    /// Chains converters: each one converts the previous one's result; ConvertBack runs them in
    /// reverse order.
    /// </summary>
    public class ValueConverterGroup : IValueConverter
    {
        public List<IValueConverter> Converters { get; } = new List<IValueConverter>();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            Converters.Aggregate(value, (current, converter) => converter.Convert(current, targetType, parameter, culture));

        /// <summary>
        /// Example: for [A, B], Convert gives B(A(v)) and ConvertBack gives
        /// A.ConvertBack(B.ConvertBack(v)). Enumerable.Reverse yields the items backwards and
        /// leaves the list itself in its order.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            Enumerable.Reverse(Converters).Aggregate(value, (current, converter) => converter.ConvertBack(current, targetType, parameter, culture));
    }
}
