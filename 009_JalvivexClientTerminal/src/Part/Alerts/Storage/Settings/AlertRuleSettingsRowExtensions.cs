/*
 * Converts between a stored AlertRuleSettingsRow and the AlertRule model by copying all eight
 * fields one to one.
 */
using Jalvivex.ClientTerminal.Part.Alerts.Models;

namespace Jalvivex.ClientTerminal.Part.Alerts.Storage.Settings
{
  public static class AlertRuleSettingsRowExtensions
  {
    public static AlertRule ToModel(this AlertRuleSettingsRow settingsRow)
    {
      // The arguments are positional, so their order must match the AlertRule constructor. A null
      // row throws NullReferenceException on the first property read.
      return new AlertRule(settingsRow.Id, settingsRow.Ticker, settingsRow.Trigger, settingsRow.Condition,
        settingsRow.TargetValue, settingsRow.Category, settingsRow.NotificationType, settingsRow.Description);
    }

    public static AlertRuleSettingsRow ToSettingsRow(this AlertRule rule)
    {
      // The object initializer runs each property setter, so building the row raises one change
      // notification per field.
      return new AlertRuleSettingsRow()
      {
        Id = rule.Id,
        Ticker = rule.Ticker,
        Trigger = rule.Trigger,
        Condition = rule.Condition,
        TargetValue = rule.TargetValue,
        Category = rule.Category,
        NotificationType = rule.NotificationType,
        Description = rule.Description
      };
    }
  }
}
