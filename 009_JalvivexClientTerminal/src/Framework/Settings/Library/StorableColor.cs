/*
 * Holds a color as four bytes for alpha, red, green and blue, and converts it implicitly to and
 * from the WPF and System.Drawing color types.
 */
namespace Jalvivex.ClientTerminal.Framework.Settings.Library {
    /// <summary>
    /// A color as the settings store it: alpha, red, green and blue. Converts to and from the
    /// Windows Forms and WPF colors.
    /// </summary>
    public struct StorableColor {
        /// <summary>
        /// Without an alpha the color is fully opaque, 255.
        /// </summary>
        public StorableColor(byte r, byte g, byte b)
            : this(255, r, g, b) {
        }

        public StorableColor(byte a, byte r, byte g, byte b) {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static StorableColor FromColor(System.Windows.Media.Color color) {
            return new StorableColor(color.A, color.R, color.G, color.B);
        }

        public static implicit operator StorableColor(System.Windows.Media.Color color) {
            return FromColor(color);
        }

        public static implicit operator System.Windows.Media.Color(StorableColor color) {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Takes only the four channels; a named color such as Color.Red loses its name.
        /// </summary>
        public static implicit operator StorableColor(System.Drawing.Color color) {
            return new StorableColor(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// FromArgb gives an unnamed color, so the result does not equal Color.Red even with the
        /// same channels.
        /// </summary>
        public static implicit operator System.Drawing.Color(StorableColor color) {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
