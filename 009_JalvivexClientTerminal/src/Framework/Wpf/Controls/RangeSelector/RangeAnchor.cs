/*
 * Which end of a range selection is anchored, if either.
 */
namespace Jalvivex.ClientTerminal.Framework.Wpf.Controls.RangeSelector {
    public enum RangeAnchor {
        None,
        Left,
        Right
    }
}
