/*
 * Builds the default history storage settings: a backend holding only the given persist id, with
 * an empty list and HistoryHasValue left false. The window type is ignored.
 */
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.Alerts.Storage.Settings
{
  public class AlertRulesHistoryStorageSettingsInstaller : ISettingsInstaller
  {
    public ISettings GetHardcodedDefaults(string persistId, System.Type windowType)
    {
      return SettingsWrapper.WrapBackend(new AlertRulesHistoryStorageSettingsBackend()
      {
        PersistId = persistId
      });
    }
  }
}
