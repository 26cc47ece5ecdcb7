/*
 * Stored form of one alert rule as a settings row for a settings binding list, holding its Guid
 * Id, ticker, trigger, condition, numeric target value, category, notification type and
 * description.
 */
using System;
using System.ComponentModel;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Part.Alerts.Models;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.Alerts.Storage.Settings
{
    public interface IAlertRuleSettingsRow : ISettingsBindingListMember
    {
        Guid Id { get; set; }

        string Ticker { get; set; }

        AlertTrigger Trigger { get; set; }

        AlertCondition Condition { get; set; }

        double TargetValue { get; set; }

        AlertCategory Category { get; set; }

        AlertNotificationType NotificationType { get; set; }

        string Description { get; set; }
    }
}
