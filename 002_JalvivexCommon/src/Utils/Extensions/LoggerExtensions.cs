using System;
using NLog;

namespace Jalvivex.Common.Utils.Extensions
{
    public static class LoggerExtensions
    {
        /// <summary>
        /// Runs the logging action only when trace is enabled, so its arguments are not built otherwise.
        /// </summary>
        public static void ExecTrace(this Logger logger, Action log)
        {
            if (logger.IsTraceEnabled)
            {
                log();
            }
        }
    }
}
