using System;
using System.Threading;
using NLog;

namespace Jalvivex.Common.Utils
{
    /// <summary>
    /// Runs an action on a timer tick, skipping ticks while the previous run is still going. With
    /// autoPause, each run must be re-armed by calling Resume before the next tick can act.
    /// </summary>
    public class Pulser : IDisposable
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public Pulser(Action action, TimeSpan minimalPeriod, bool autoPause = false)
            : this(action, Convert.ToInt32(minimalPeriod.TotalMilliseconds), autoPause)
        {
        }

        public Pulser(Action action, int minimalPeriodMs, bool autoPause = false)
        {
            this.action = action;
            this.minimalPeriodMs = minimalPeriodMs;
            this.autoPause = autoPause;
            this.timer = new Timer(Act);
        }

        public void Dispose()
        {
            Stop();
            timer.Dispose();
        }

        public void Start(bool startImmediately)
        {
            pulse.Set();
            var dueTime = startImmediately ? 0 : minimalPeriodMs;
            timer.Change(dueTime, minimalPeriodMs);
        }

        public void Stop()
        {
            pulse.Reset();
            timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public void Resume()
        {
            if (!autoPause)
                throw new InvalidOperationException("Set autoPause flag before calling this method");

            readyToAct.Set();
        }

        private void Act(object ignore)
        {
            // readyToAct is an auto-reset gate: taking it here blocks overlapping ticks until it
            // is set again below.
            if (!readyToAct.WaitOne(TimeSpan.Zero)) return;
            try
            {
                // The gate is already taken at this point, so returning here leaves it closed
                // until Resume is called.
                if (!pulse.WaitOne(TimeSpan.Zero)) return;
                this.action();
                // With autoPause the gate stays closed after a successful run, so the action does
                // not run again until Resume.
                if (!autoPause)
                    readyToAct.Set();
            }
            catch (Exception ex)
            {
                // A failed run always reopens the gate, even with autoPause, so a throwing action
                // keeps being retried on later ticks.
                readyToAct.Set();
                logger.Error(ex);
            }
        }

        private readonly bool autoPause;
        private readonly Action action;
        private readonly int minimalPeriodMs;
        private readonly ManualResetEvent pulse = new ManualResetEvent(false);
        private readonly AutoResetEvent readyToAct = new AutoResetEvent(true);
        private readonly Timer timer;
    }
}
