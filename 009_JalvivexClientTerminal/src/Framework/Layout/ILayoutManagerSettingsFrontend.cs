/*
 * Binding-facing layout settings: open and blocked windows exposed as get-only
 * ISettingsBindingList properties.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;

namespace Jalvivex.ClientTerminal.Framework.Layout
{
    public interface ILayoutManagerSettingsFrontend : ILayoutManagerSettings, ISettings
    {
        ISettingsBindingList<WindowListItem> OpenWindows { get; }
        ISettingsBindingList<WindowListItem> BlockedWindows { get; }
    }
}
