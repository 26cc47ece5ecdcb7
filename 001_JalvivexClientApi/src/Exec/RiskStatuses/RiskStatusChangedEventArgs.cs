/*
 * Event payload carrying the risk status record that RiskStatusProvider passes to its
 * RiskStatusChanged handlers.
 */
using System;

namespace Jalvivex.ClientApi.Exec.RiskStatuses
{
    public class RiskStatusChangedEventArgs : EventArgs
    {
        public IImmutableRiskStatusRecord RiskStatus { get; set; }

        public RiskStatusChangedEventArgs(IImmutableRiskStatusRecord riskStatus)
        {
            RiskStatus = riskStatus;
        }
    }
}
