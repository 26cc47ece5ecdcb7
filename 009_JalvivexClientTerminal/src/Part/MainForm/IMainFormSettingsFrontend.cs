/*
 * Combines the main window settings with the window presenter's frontend settings.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.MainForm
{
    public interface IMainFormSettingsFrontend : IMainFormSettings, IWindowPresenterSettingsFrontend
    {
    }
}
