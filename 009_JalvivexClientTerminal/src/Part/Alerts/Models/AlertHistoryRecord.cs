using System;

namespace Jalvivex.ClientTerminal.Part.Alerts.Models
{
    /// <summary>
    /// One firing of a rule: the rule as it was, when it fired, and whether the user has seen it.
    /// Immutable; acknowledging gives a clone.
    /// </summary>
    public class AlertHistoryRecord
    {
        public AlertHistoryRecord(DateTime time, AlertRule alertRule, bool acknowledged)
        {
            this.Time = time;
            this.AlertRule = alertRule;
            this.Acknowledged = acknowledged;
        }

        public DateTime Time { get; }

        public AlertRule AlertRule { get; }

        public bool Acknowledged { get; }

        public AlertHistoryRecord CloneWithAcknowledged(bool acknowledged)
        {
            return new AlertHistoryRecord(Time, AlertRule, acknowledged);
        }

        public override string ToString()
        {
            return $"Time={Time:O};Acknowledged={Acknowledged};{AlertRule}";
        }
    }
}
