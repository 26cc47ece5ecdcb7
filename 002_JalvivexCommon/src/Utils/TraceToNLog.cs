/*
 * Trace listener that sends every trace message to NLog at the level chosen when it was
 * constructed.
 */
using System.Diagnostics;
using NLog;

namespace Jalvivex.Common.Utils
{
    public class TraceToNLog : TraceListener
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly LogLevel level;

        public TraceToNLog(LogLevel level)
        {
            this.level = level;
        }

        public override void Write(string message)
        {
            // Write and WriteLine log the same way, so each Write call becomes its own log entry,
            // not part of a line.
            logger.Log(level, message);
        }

        public override void WriteLine(string message)
        {
            logger.Log(level, message);
        }
    }
}
