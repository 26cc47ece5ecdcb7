/*
 * Grid-editing calls on the Ui side of the rules view model, taking either AlertRule models or
 * AlertRuleRow rows.
 */
using System;
using Jalvivex.ClientTerminal.Part.Alerts.Models;

namespace Jalvivex.ClientTerminal.Part.Alerts.View.Rules
{
    public interface IAlertRulesControlWpfViewModelUi
    {
        /// <summary>
        /// subscriptionFailed is optional and defaults to null.
        /// </summary>
        void AddOrUpdateRuleInGrid(AlertRule rule, bool? subscriptionFailed = null);

        void AddRuleToGrid(AlertRuleRow row);

        void RemoveRuleFromGrid(Guid ruleId);

        void RemoveNewlyCreatedRowFromGrid(AlertRuleRow newlyCreatedRow);

        void UnselectRule(AlertRuleRow row);

        void SetRequestDeleteAllRules(bool isRequested);
    }
}
