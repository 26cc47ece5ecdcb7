/*
 * Two-way WPF binding converter between alert categories and solid brushes. Convert makes a new
 * brush of the category's fixed colour, and ConvertBack looks the brush's colour up in a reverse
 * table. A null value passes through as null in both directions. Any other type, or a value
 * missing from the tables, raises ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using Jalvivex.ClientTerminal.Part.Alerts.Models;

namespace Jalvivex.ClientTerminal.Part.Alerts.View.Converters
{
    public class CategoryToSolidColorBrushConverter : IValueConverter
    {
        /// <summary>
        /// Only Blue and Red are mapped; any other category makes Convert throw.
        /// </summary>
        private static readonly Dictionary<AlertCategory, Color> CategoryToBrush = new Dictionary<AlertCategory, Color>
        {
            {AlertCategory.Blue, Color.FromArgb(255, 0, 138, 188) },
            {AlertCategory.Red, Color.FromArgb(255, 190, 54, 36) },
        };

        /// <summary>
        /// Built from the same table so both directions stay in step; ToDictionary would throw
        /// during type initialisation if two categories were given the same colour.
        /// </summary>
        private static readonly Dictionary<Color, AlertCategory> ColorToCategory = CategoryToBrush.ToDictionary(p => p.Value, p => p.Key);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            if (value is AlertCategory)
            {
                var category = (AlertCategory)value;
                if (!CategoryToBrush.TryGetValue(category, out var color))
                {
                    throw new ArgumentException(string.Format("Unsupported category [{0}]", category), "value");
                }
                // A new brush is returned on each call rather than a shared instance.
                return new SolidColorBrush(color);
            }
            throw new ArgumentException("Unsupported type [" + value.GetType().Name + "]", "value");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            if (value is SolidColorBrush brush)
            {
                var color = brush.Color;
                // Matching is by exact colour, so a brush of (255, 0, 138, 189), one step off
                // Blue, is rejected.
                if (!ColorToCategory.TryGetValue(color, out var category))
                {
                    throw new ArgumentException(string.Format("Unsupported color of category [{0}]", color), "value");
                }
                return category;
            }
            throw new ArgumentException("Unsupported type [" + value.GetType().Name + "]", "value");
        }
    }
}
