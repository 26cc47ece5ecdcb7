/*
 * Axis along which a converter measures a length.
 */
namespace Jalvivex.ClientTerminal.Framework.Wpf.Converters {
    public enum LengthDirection {
        Vertical,
        Horizontal
    }
}
