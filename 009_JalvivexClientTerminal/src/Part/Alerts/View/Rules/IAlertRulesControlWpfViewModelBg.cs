/*
 * Bg-side operations of the alert rules view model, each marked IsAsync. They apply tab settings,
 * save or remove a rule row, clear all rules, cancel edits by rule Guid, and load existing rules.
 */
using System;
using System.Runtime.CompilerServices;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.Alerts.Models;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.Alerts.View.Rules
{
    public interface IAlertRulesControlWpfViewModelBg
    {
        [IsAsync]
        void ApplySettingsImpl(IAlertsTabControlSettingsFrontend newsettings);

        [IsAsync]
        void SaveRule(AlertRuleRow ruleRow);

        [IsAsync]
        void RemoveRule(AlertRuleRow ruleRow);

        [IsAsync]
        void ClearAll();

        [IsAsync]
        void CancelChanges(Guid ruleId);

        [IsAsync]
        void LoadExistingRules();
    }
}
