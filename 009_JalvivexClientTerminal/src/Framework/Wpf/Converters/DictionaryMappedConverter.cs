using System;
using System.Collections;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Converters
{
    /// <summary>
    /// Lets XAML give the dictionary as element content. The bound value is used as the key without
    /// conversion, so Map must be set and the key types must match.
    /// </summary>
    [ContentProperty("Map")]
    public class DictionaryMappedConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets a dictionary which maps direct objects to others.
        /// </summary>
        public IDictionary Map { get; set; }

        public object Convert(object key, Type targetType, object parameter, CultureInfo culture)
        {
            // ReSharper disable once PossibleNullReferenceException
            return this.Map[key];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
