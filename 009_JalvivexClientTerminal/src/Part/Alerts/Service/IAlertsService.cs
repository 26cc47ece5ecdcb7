using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.Events;
using Jalvivex.ClientTerminal.Part.Alerts.Models;
using Jalvivex.ClientTerminal.Part.Alerts.Storage;
using Jalvivex.ClientTerminal.Part.Alerts.Tray;
using Jalvivex.ClientTerminal.Part.Alerts.Tray.FailedAlerts;
using Jalvivex.ClientTerminal.Part.Alerts.Tray.LowPerformance;
using Jalvivex.Common.TradeSchedule;
using NLog;

namespace Jalvivex.ClientTerminal.Part.Alerts.Service
{
    /// <summary>
    /// Reports whether the number of alert rules is above a limit, and when that state flips in
    /// either direction.
    /// </summary>
    public interface IAlertRulesInspector
    {
        /// <summary>
        /// Raised when the rule count goes over the limit; NormalRulesCountConfirmed is raised when
        /// it drops back.
        /// </summary>
        event EventHandler TooManyRulesDetected;
        event EventHandler NormalRulesCountConfirmed;

        /// <summary>
        /// True between a TooManyRulesDetected event and the following NormalRulesCountConfirmed
        /// event.
        /// </summary>
        bool TooManyRules { get; }

        /// <summary>
        /// Raised when an alert subscription fails while no chart is open.
        /// </summary>
        event EventHandler<AlertEventArgs> AlertSubscriptionFailedWhenNoCharts;

        /// <summary>
        /// A null searchStartTime means no lower time bound on the search. Returns the earliest
        /// matching failed alert found.
        /// </summary>
        AlertEvent FindFirstFailedAlertWhenNoCharts(DateTime? searchStartTime);
    }

    /// <summary>
    /// Provides read-only technique to extract alert rules data
    /// </summary>
    public interface IAlertRulesProvider
    {
        /// <summary>
        /// Amount of rules in the underlying storage
        /// </summary>
        int AlertRulesCount { get; }

        /// <summary>
        /// Event is raised when new rule is added
        /// </summary>
        event Action<AlertRule> AlertRuleAdded;

        /// <summary>
        /// Event is raised when information about rule is mutated in some way
        /// </summary>
        event Action<AlertRule> AlertRuleChanged;

        /// <summary>
        /// Event is raised when some rule is removed from underlying storage
        /// </summary>
        event Action<AlertRule> AlertRuleRemoved;

        /// <summary>
        /// Provides list of all rules
        /// </summary>
        /// <returns>List of all rules</returns>
        IList<AlertRule> GetAllAlertRules();

        /// <summary>
        /// Retrieves rule with specified ID. Returns null if no rules are found
        /// </summary>
        /// <param name="ruleId">Unique rule ID</param>
        AlertRule FindAlertRule(Guid ruleId);
    }

    /// <summary>
    /// Lifetime control for alert processing. Stop is expected to undo the work begun by Start.
    /// </summary>
    public interface IAlertsService
    {
        void Start();
        void Stop();
    }
}
