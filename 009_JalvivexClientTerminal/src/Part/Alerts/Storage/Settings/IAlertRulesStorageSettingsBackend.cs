/*
 * Backend and UI-thread frontend views of stored alert rule settings. The backend keeps rows in a
 * settable List with a RulesHasValue flag. The frontend exposes them through a get-only settings
 * binding list.
 */
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;

namespace Jalvivex.ClientTerminal.Part.Alerts.Storage.Settings
{
    public interface IAlertRulesStorageSettingsBackend : ISettingsBackend, IAlertRulesStorageSettings
    {
        List<AlertRuleSettingsRow> Rules { get; set; }
        bool RulesHasValue { get; set; }
    }

    /// <summary>
    /// Interface for the frontend (UI thread) of settings
    /// </summary>
    public interface IAlertRulesStorageSettingsFrontend : ISettings, IAlertRulesStorageSettings
    {
        ISettingsBindingList<AlertRuleSettingsRow> Rules { get; }
    }
}
