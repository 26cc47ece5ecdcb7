using System.Windows;

namespace Jalvivex.ClientTerminal.Framework.Settings.Library {
    /// <summary>
    /// A font as the settings store it: family, size in points, style and weight (OpenType, 400
    /// regular, 700 bold). Made from a Windows Forms font; read by WPF through the Wpf* properties.
    /// </summary>
    public class StorableFont {
        public string FamilyName { get; set; }
        public float SizeInPoints { get; set; }
        public StorableFontStyle Style { get; set; }
        public int Weight { get; set; } = 400;

        public System.Windows.Media.FontFamily WpfFontFamily {
            get { return new System.Windows.Media.FontFamily(FamilyName); }
        }

        public FontStyle WpfFontStyle {
            get {
                return (Style & StorableFontStyle.Italic) != 0 ? FontStyles.Italic
                    : (Style & StorableFontStyle.Oblique) != 0 ? FontStyles.Oblique : FontStyles.Normal;
            }
        }

        public FontWeight WpfFontWeight {
            get { return FontWeight.FromOpenTypeWeight(Weight); }
        }

        public static implicit operator StorableFont(System.Drawing.Font font) {
            return new StorableFont {
                FamilyName = font.FontFamily.Name,
                SizeInPoints = font.SizeInPoints,
                Weight = font.Bold ? 700 : 400,
                Style = (font.Italic ? StorableFontStyle.Italic : 0) | (font.Underline ? StorableFontStyle.Underline : 0)
                    | (font.Strikeout ? StorableFontStyle.Strikeout : 0),
            };
        }
    }
}
