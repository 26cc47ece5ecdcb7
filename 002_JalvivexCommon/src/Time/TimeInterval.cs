using System;

namespace Jalvivex.Common.Time
{
    /// <summary>
    /// A span of time between two points, each with its own UTC offset.
    /// </summary>
    public readonly struct TimeInterval
    {
        public TimeInterval(DateTimeOffset start, DateTimeOffset end)
        {
            this.Start = start;
            this.End = end;
        }

        public DateTimeOffset Start { get; }

        public DateTimeOffset End { get; }
    }
}
