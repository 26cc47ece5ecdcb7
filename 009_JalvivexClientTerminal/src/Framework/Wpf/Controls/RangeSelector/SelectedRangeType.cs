/*
 * Kind of range selected: empty, free, left, right or all.
 */
namespace Jalvivex.ClientTerminal.Framework.Wpf.Controls.RangeSelector {
    public enum SelectedRangeType {
        Empty,
        Free,
        Left,
        Right,
        All
    }
}
