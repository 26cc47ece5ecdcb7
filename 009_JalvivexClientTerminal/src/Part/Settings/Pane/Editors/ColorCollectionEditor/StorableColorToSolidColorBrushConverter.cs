/*
 * WPF binding converter that turns a StorableColor into a SolidColorBrush for display and reads
 * the brush colour back into a StorableColor.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.ColorCollectionEditor
{
    public class StorableColorToSolidColorBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-StorableColor values, including null, are passed through unchanged.
            if (!(value is StorableColor))
            {
                return value;
            }
            StorableColor color = (StorableColor) value;
            // A new brush is built on every conversion, with all four channels copied.
            return new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unlike Convert, there is no type check here: the value must be a SolidColorBrush or
            // the cast throws.
            System.Windows.Media.Color col = ((SolidColorBrush) value).Color;
            return new StorableColor(col.A, col.R, col.G, col.B);
        }
    }
}
