/*
 * Activity log writer that only keeps records in memory and writes each one to the debug log.
 * Start and Stop do nothing, and neither event is ever raised.
 */
using System;
using System.Collections.Generic;
using NLog;

namespace Jalvivex.ClientApi.ActivityLogger
{
    public class NoOpActivityLogWriter : IActivityLogWriter, IActivityLogWriterControl
    {
        private readonly IList<ActivityLogMessage> messages = new List<ActivityLogMessage>();

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public void AddLogRecord(string record, LogMessageType messageType)
        {
            logger.Debug("ActivityLog: {0} {1}", record, messageType);
            messages.Add(new ActivityLogMessage(record, messageType));
        }

        public void Start() { }

        public void Stop() { }

        public IEnumerable<ActivityLogMessage> Records
        {
            // Returns a copy, so later AddLogRecord calls do not disturb an enumeration a caller
            // already has in progress.
            get { return new List<ActivityLogMessage>(messages); }
        }

        public event Action LogHistoryLoaded;

        public event Action<ActivityLogMessage> LogRecordAdded;
    }
}
