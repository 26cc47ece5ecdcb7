/*
 * Holds one activity log entry: its text, category and time. The two-argument constructor stamps
 * it with local DateTime.Now, and the properties can only be set inside the class.
 */
using System;

namespace Jalvivex.ClientApi.ActivityLogger
{
    public class ActivityLogMessage
    {
        public ActivityLogMessage(string text, LogMessageType type) : this(text, type, DateTime.Now) { }

        public ActivityLogMessage(string text, LogMessageType type, DateTime when)
        {
            Text = text;
            Type = type;
            When = when;
        }

        public string Text { get; private set; }
        public LogMessageType Type { get; private set; }
        public DateTime When { get; private set; }
    }
}
