/*
 * Main form layout settings: the collapsed state and the height to use when expanded.
 */
using System.Windows;

namespace Jalvivex.ClientTerminal.Part.MainForm
{
    public interface IMainFormSettings
    {
        bool IsCollapsed { get; set; }
        double ExpandedHeight { get; set; }
    }
}
