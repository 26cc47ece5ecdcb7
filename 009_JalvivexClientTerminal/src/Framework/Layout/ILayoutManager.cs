/*
 * Manages window layout. It sets the default window list, exports the layout to a file, and
 * validates a file, returning a string. It also reports whether a layout exists or is being
 * restored, and raises LayoutRestored.
 */
using System;
using System.Collections.Generic;

namespace Jalvivex.ClientTerminal.Framework.Layout
{
    public interface ILayoutManager
    {
        void SetDefaultLayout(IEnumerable<WindowListItem> defaultLayoutSettings);
        void ExportLayout(string filename);
        string ValidateLayout(string filename);
        bool HasLayout { get; }
        bool RestoringLayout { get; }
        event EventHandler LayoutRestored;
    }
}
