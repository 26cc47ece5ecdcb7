/*
 * Write operations on alert rule storage; AddRule returns a Guid that RemoveRule later takes as
 * its key.
 */
using System;
using Jalvivex.ClientTerminal.Part.Alerts.Models;
using NLog;

namespace Jalvivex.ClientTerminal.Part.Alerts.Storage
{
    public interface IAlertRulesStorage
    {
        Guid AddRule(AlertRule rule);
        void RemoveRule(Guid id);
        void ClearAll();
        void UpdateRule(AlertRule rule);
    }
}
