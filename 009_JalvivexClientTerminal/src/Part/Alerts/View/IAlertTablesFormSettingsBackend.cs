/*
 * Backend form settings with separate tab settings for the rules and history grids and an
 * OpenTabHasValue flag.
 */
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.Alerts.View
{
    public interface IAlertTablesFormSettingsBackend : ISettingsBackend, IAlertTablesFormSettings
    {
        IAlertsTabControlSettingsBackend RulesGridSettings { get; set; }
        IAlertsTabControlSettingsBackend HistoryGridSettings { get; set; }
        bool OpenTabHasValue { get; set; }
    }
}
