namespace Jalvivex.ClientTerminal.Part.Alerts.Storage.Settings
{
    /// <summary>
    /// What the rule settings' backend and frontend share; the rule list has a different type on
    /// each side, so nothing yet.
    /// </summary>
    public interface IAlertRulesStorageSettings
    {
    }

    /// <summary>
    /// What the history settings' backend and frontend share; the list differs in type on each side.
    /// </summary>
    public interface IAlertRulesHistoryStorageSettings
    {
    }
}
