/*
 * Turns a font weight name into the matching WPF FontWeights value for one-way binding.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Jalvivex.ClientTerminal.Part.CommonRowControl
{
    public class StringToFontWeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var s = value as string;

            // A null value or a non-string value gives Normal.
            if (s == null)
                return FontWeights.Normal;

            // Matching is exact and case-sensitive, so "bold" is not matched and falls through to
            // Normal.
            switch (s)
            {
                case "SemiBold":
                    return FontWeights.SemiBold;
                case "Normal":
                    return FontWeights.Normal;
                case "Black":
                    return FontWeights.Black;
                case "Bold":
                    return FontWeights.Bold;
                case "DemiBold":
                    return FontWeights.DemiBold;
                case "ExtraBlack":
                    return FontWeights.ExtraBlack;
                case "ExtraLight":
                    return FontWeights.ExtraLight;
                case "ExtraBold":
                    return FontWeights.ExtraBold;
                case "Heavy":
                    return FontWeights.Heavy;
                case "Light":
                    return FontWeights.Light;
                case "Medium":
                    return FontWeights.Medium;
                case "Regular":
                    return FontWeights.Regular;
                case "Thin":
                    return FontWeights.Thin;
                case "UltraBlack":
                    return FontWeights.UltraBlack;
                case "UltraBold":
                    return FontWeights.UltraBold;
                case "UltraLight":
                    return FontWeights.UltraLight;
            }

            // Any name not in the list above also gives Normal.
            return FontWeights.Normal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only source-to-target binding is supported.
            throw new NotSupportedException();
        }
    }
}
