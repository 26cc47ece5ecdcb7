/*
 * Turns a StorableColor into display text for a one-way binding. If a public static
 * System.Drawing.Color property has the same ARGB values, its name is returned; otherwise the
 * result is a hex string. ConvertBack throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Data;
using System.Linq;

using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.ColorCollectionEditor
{
  public class ColorToStringConverter : IValueConverter
  {
    /// <summary>
    /// Built once by reflection, this maps each public static Color property name to its value.
    /// </summary>
    static Dictionary<string, System.Drawing.Color> knownColors = typeof(System.Drawing.Color).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).ToDictionary(p => p.Name, p => (System.Drawing.Color)p.GetValue(null, null));

    /// <summary>
    /// A dictionary FirstOrDefault with no match yields a default pair whose Key is null. When
    /// several names share the same ARGB, such as Aqua and Cyan, whichever comes first in
    /// enumeration wins.
    /// </summary>
    public static string GetColorName(System.Drawing.Color color) { return knownColors.FirstOrDefault(c => c.Value.A == color.A && c.Value.R == color.R && c.Value.G == color.G && c.Value.B == color.B).Key; }

    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      var color = (StorableColor)value;

      var colorStr = GetColorName((System.Drawing.Color)color);
      if (colorStr != null) return colorStr;

      // Only format slots 1 to 3 are used, so alpha is passed but not printed. For example, R=18,
      // G=52, B=86 gives "#123456".
      return string.Format("#{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }

    #endregion IValueConverter Members
  }
}
