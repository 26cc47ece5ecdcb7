/*
 * WPF binding converter between the settings StorableColor and the WPF media Color. It copies the
 * alpha, red, green and blue channels in each direction.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.ColorCollectionEditor
{
    public class StorableColorToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values of any other type, including null, are returned unchanged rather than
            // rejected.
            if (!(value is StorableColor))
            {
                return value;
            }
            StorableColor color = (StorableColor) value;
            // Channels are copied one to one, so alpha is kept.
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Same pass-through rule in the reverse direction.
            if (!(value is System.Windows.Media.Color))
            {
                return value;
            }
            return StorableColor.FromColor((System.Windows.Media.Color) value);
        }
    }
}
