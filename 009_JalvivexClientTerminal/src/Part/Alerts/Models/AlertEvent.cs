/*
 * Pairs an alert rule with the moment it fired; both are set once at construction and read-only.
 */
using System;

namespace Jalvivex.ClientTerminal.Part.Alerts.Models
{
    public class AlertEvent
    {
        public AlertEvent(DateTime time, AlertRule rule)
        {
            this.Time = time;
            this.AlertRule = rule;
        }

        public AlertRule AlertRule { get; }

        public DateTime Time { get; }
    }
}
