/*
 * Splits stored alert history settings into two sides. The backend holds a plain, settable List of
 * rows plus a HistoryHasValue flag. The UI-thread frontend exposes the same row type through a
 * get-only settings binding list.
 */
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;

namespace Jalvivex.ClientTerminal.Part.Alerts.Storage.Settings
{
    public interface IAlertRulesHistoryStorageSettingsBackend : ISettingsBackend, IAlertRulesHistoryStorageSettings
    {
        List<AlertHistorySettingsRow> History { get; set; }
        bool HistoryHasValue { get; set; }
    }

    /// <summary>
    /// Interface for the frontend (UI thread) of settings
    /// </summary>
    public interface IAlertRulesHistoryStorageSettingsFrontend : ISettings, IAlertRulesHistoryStorageSettings
    {
        ISettingsBindingList<AlertHistorySettingsRow> History { get; }
    }
}
