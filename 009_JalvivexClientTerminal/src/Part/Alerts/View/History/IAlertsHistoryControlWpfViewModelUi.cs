/*
 * Grid edits for history rows: add a TriggeredAlertRow, or remove one by Guid.
 */
using System;

namespace Jalvivex.ClientTerminal.Part.Alerts.View.History
{
    public interface IAlertsHistoryControlWpfViewModelUi
    {
        void AddRowToGrid(TriggeredAlertRow row);

        void RemoveRowFromGrid(Guid alertId);
    }
}
