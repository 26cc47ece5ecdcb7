using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.ActivityLog
{
    /// <summary>
    /// The activity log keeps only the window's own settings.
    /// </summary>
    public interface IActivityLogSettingsBackend : ISettingsBackend
    {
    }

    public interface IActivityLogSettingsFrontend : IWindowPresenterSettingsFrontend
    {
    }
}
