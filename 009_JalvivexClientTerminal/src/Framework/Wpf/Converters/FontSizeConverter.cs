using System.Windows;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Converters
{
    public static class FontSizeConverter
    {
        private static readonly System.Windows.FontSizeConverter converter = new System.Windows.FontSizeConverter();

        /// <summary>
        /// Converts the real number into a <see cref="FontSize"> value using WPF rules for conversion.
        /// </summary>
        public static float? ConvertFromPoints(double points)
        {
            // The "pt" suffix makes WPF convert points to device-independent units at 96 per inch,
            // e.g. 12 pt becomes 16.
            var size = converter.ConvertFrom(points.ToString() + "pt");
            return size == null ? (float?)null : (float)(double)size;
        }
    }
}
