using System;
using Jalvivex.ClientTerminal.Part.Alerts.Models;

namespace Jalvivex.ClientTerminal.Part.Alerts.Service
{
    /// <summary>
    /// The rule an alert event is about and when it happened.
    /// </summary>
    public class AlertEventArgs : EventArgs
    {
        public AlertEventArgs(DateTime time, AlertRule alertRule)
        {
            this.Time = time;
            this.AlertRule = alertRule;
        }

        public DateTime Time { get; }

        public AlertRule AlertRule { get; }
    }
}
