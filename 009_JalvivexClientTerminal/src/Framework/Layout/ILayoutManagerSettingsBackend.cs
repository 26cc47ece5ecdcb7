/*
 * Storage-side layout settings: FirstStart, plus replaceable lists of open and blocked windows,
 * each paired with its own HasValue flag.
 */
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Framework.Layout
{
    public interface ILayoutManagerSettingsBackend : ILayoutManagerSettings, ISettingsBackend, ISavable
    {
        bool FirstStartHasValue { get; set; }

        List<WindowListItem> OpenWindows { get; set; }
        bool OpenWindowsHasValue { get; set; }

        List<WindowListItem> BlockedWindows { get; set; }
        bool BlockedWindowsHasValue { get; set; }
    }
}
