/*
 * One stored alert history entry as a settings row that can sit in a settings binding list. It
 * carries the same trigger, condition, target, category, notification and description fields as a
 * rule row, keyed by Symbol, plus a Time and an Acknowledged flag.
 */
using System;
using System.ComponentModel;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Part.Alerts.Models;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.Alerts.Storage.Settings
{
    public interface IAlertHistorySettingsRow : ISettingsBindingListMember
    {
        DateTime Time { get; set; }

        Guid Id { get; set; }

        string Symbol { get; set; }

        AlertTrigger Trigger { get; set; }

        AlertCondition Condition { get; set; }

        double TargetValue { get; set; }

        AlertCategory Category { get; set; }

        AlertNotificationType NotificationType { get; set; }

        string Description { get; set; }

        bool Acknowledged { get; set; }
    }
}
