/*
 * Read, acknowledge and change-notification contract for alert history records. Both reads take an
 * optional since time that defaults to null, and each event reports one record at a time: added,
 * removed or acknowledge-changed.
 */
using System;
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Part.Alerts.Models;

namespace Jalvivex.ClientTerminal.Part.Alerts.Storage
{
    public interface IAlertsHistoryStorage
    {
        ICollection<AlertHistoryRecord> GetHistory(DateTime? since = null);

        ICollection<AlertHistoryRecord> GetUnseenHistory(DateTime? since = null);

        void AcknowledgeAlertRecord(AlertHistoryRecord record);

        void AcknowledgeAll();

        event Action<AlertHistoryRecord> RecordAdded;
        event Action<AlertHistoryRecord> RecordRemoved;
        event Action<AlertHistoryRecord> AcknowledgeChanged;
    }
}
