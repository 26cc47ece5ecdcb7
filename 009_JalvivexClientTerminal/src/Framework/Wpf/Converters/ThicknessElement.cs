/*
 * Which side of a Thickness to use, or all sides.
 */
using System.Windows;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Converters {
    public enum ThicknessElement {
        Left,
        Top,
        Right,
        Bottom,
        All
    }
}
