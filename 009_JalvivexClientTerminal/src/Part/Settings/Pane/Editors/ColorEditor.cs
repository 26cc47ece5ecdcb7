/*
 * Text box editor for a StorableColor, whose FunctionMappedConverter turns the colour into hex
 * text and back.
 */
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Framework.Wpf.Converters;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    /// <summary>
    /// Edits a StorableColor as #RRGGBB text, or #AARRGGBB when the alpha channel is used; text that
    /// is no color leaves the value as it is.
    /// </summary>
    public class ColorEditor : EditorItemBase
    {
        private readonly bool usingAlphaChannel;

        public ColorEditor(string label, bool usingAlphaChannel)
            : base(label, new TextBox(), TextBox.TextProperty)
        {
            this.usingAlphaChannel = usingAlphaChannel;
        }

        protected override IValueConverter ValueConverter
        {
            get
            {
                // Example: a colour with A 128, R 255, G 0 and B 16 shows as #80FF0010 with the
                // alpha channel and as #FF0010 without it; any value that is not a StorableColor
                // shows as null.
                return new FunctionMappedConverter(
                    value => value is StorableColor color
                        ? (usingAlphaChannel ? $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}" : $"#{color.R:X2}{color.G:X2}{color.B:X2}")
                        : null,
                    text =>
                    {
                        Color color;
                        try { color = (Color)ColorConverter.ConvertFromString((string)text); }
                        catch { return Binding.DoNothing; }
                        // Without the alpha channel, the stored colour is made opaque (255)
                        // whatever alpha the text held. Text that cannot be cast or parsed throws
                        // inside the try and yields Binding.DoNothing. ColorConverter also accepts
                        // named colours such as Red.
                        return new StorableColor(usingAlphaChannel ? color.A : (byte)255, color.R, color.G, color.B);
                    });
            }
        }
    }
}
