/*
 * Builds the default rule storage settings for a persist id. The rule list starts empty and
 * RulesHasValue is set to true, whereas the history installer leaves its flag false.
 */
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.Alerts.Storage.Settings
{
  public class AlertRulesStorageSettingsInstaller : ISettingsInstaller
  {
    public ISettings GetHardcodedDefaults(string persistId, System.Type windowType)
    {
      return SettingsWrapper.WrapBackend(new AlertRulesStorageSettingsBackend()
      {
        RulesHasValue = true,
        PersistId = persistId,

      });
    }
  }
}
