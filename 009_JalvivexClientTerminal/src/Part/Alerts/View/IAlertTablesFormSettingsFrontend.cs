using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.Alerts.View
{
    /// <summary>
    /// Interface for the frontend (UI thread) of settings
    /// </summary>
    public interface IAlertTablesFormSettingsFrontend : ISettings, IAlertTablesFormSettings, IWindowPresenterSettingsFrontend
    {
        /// <summary>
        /// UI-thread counterparts of the backend grid settings, one for the rules tab and one for
        /// the history tab.
        /// </summary>
        IAlertsTabControlSettingsFrontend RulesGridSettings { get; set; }
        IAlertsTabControlSettingsFrontend HistoryGridSettings { get; set; }
    }
}
