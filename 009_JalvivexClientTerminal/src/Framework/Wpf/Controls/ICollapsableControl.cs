/*
 * A control that can collapse, reporting its collapsed and full widths.
 */
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Controls {
    public interface ICollapsableControl {
        bool IsCollapsed { get; set; }
        double CollapsedWidth { get; }
        double FullWidth { get; }
    }
}
