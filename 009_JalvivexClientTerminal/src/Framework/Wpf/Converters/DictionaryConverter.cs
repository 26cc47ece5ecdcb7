/*
 * Looks up a bound dictionary by the converter parameter; write-back stores the value under that
 * key in the dictionary Convert last saw and returns that dictionary.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Data;


namespace Jalvivex.ClientTerminal.Framework.Wpf.Converters
{
  [ValueConversion(typeof (IDictionary), typeof (object))]
  public class DictionaryConverter : IValueConverter
  {
    private IDictionary dict;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      dict = (IDictionary)value;
      return dict[parameter];
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      dict[parameter] = value;
      return dict;
    }
  }
}
