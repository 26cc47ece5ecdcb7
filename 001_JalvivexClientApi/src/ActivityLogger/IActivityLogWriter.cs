/*
 * Contract for adding typed log records and reading them back, with events for a loaded history
 * and for each added record.
 */
using System;
using System.Collections.Generic;

namespace Jalvivex.ClientApi.ActivityLogger
{
    public interface IActivityLogWriter
    {
        void AddLogRecord(string record, LogMessageType messageType);
        IEnumerable<ActivityLogMessage> Records { get; }
        event Action LogHistoryLoaded;
        event Action<ActivityLogMessage> LogRecordAdded;
    }
}
