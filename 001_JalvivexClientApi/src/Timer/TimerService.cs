/*
 * Lets callers attach event handlers to periodic timers keyed by period, with all handlers of the
 * same period sharing one timer. Adding the first handler for a period creates a timer source.
 * Removing the last one disposes its timer and drops the entry, so a later add for that period
 * starts a new timer. The dictionary lock serializes adds, removes and disposal. Each source swaps
 * its combined delegate atomically, so a timer callback reads either the old or the new handler
 * list.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Service;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using NLog;

namespace Jalvivex.ClientApi.Timer
{
    public class TimerService: ITimerService, IDisposable
    {
        private readonly static NLog.Logger logger = LogManager.GetCurrentClassLogger();
        private readonly Dictionary<TimeSpan, TimerSource> periodToTimerSource = new Dictionary<TimeSpan, TimerSource>();
        private bool disposed;

        public void AddHandler(TimeSpan period, EventHandler handler)
        {
            lock (periodToTimerSource)
            {
                // After Dispose, every add or remove throws InvalidOperationException instead of
                // touching disposed timers.
                CheckDisposed();
                if (!periodToTimerSource.TryGetValue(period, out var timerSource))
                {
                    logger.Debug("Add TimerSource~{0}", period);
                    timerSource = new TimerSource(period);
                    periodToTimerSource[period] = timerSource;
                }
                timerSource.AddHandler(handler);
            }
        }

        public void RemoveHandler(TimeSpan period, EventHandler handler)
        {
            lock (periodToTimerSource)
            {
                CheckDisposed();
                if (!periodToTimerSource.TryGetValue(period, out var timerSource))
                {
                    logger.Debug("Unable to unsubscribe handler with period {0} from {1}", period, GetType().Name);
                    return;
                }

                // True means no handlers remain; a handler added twice needs two removals before
                // the timer is released.
                if (timerSource.RemoveHandler(handler))
                {
                    timerSource.Dispose();
                    periodToTimerSource.Remove(period);
                    logger.Debug("Remove TimerSource~{0}", period);
                }
            }
        }

        private void CheckDisposed()
        {
            if (disposed)
            {
                throw new InvalidOperationException("Object is disposed.");
            }
        }

        public void Dispose()
        {
            lock (periodToTimerSource)
            {
                disposed = true;
                // Timers are disposed but their entries stay in the dictionary; the disposed flag
                // keeps later calls from reaching them.
                foreach (var timerSource in periodToTimerSource.Values)
                {
                    timerSource.Dispose();
                }
            }
        }

        private class TimerSource: IDisposable
        {
            private readonly System.Threading.Timer timer;

            private EventHandler handler;

            public TimerSource(TimeSpan period)
            {
                // A zero due time makes the first tick fire right away, then once every period
                // after that.
                timer = new System.Threading.Timer(RaiseEvent, null, TimeSpan.Zero, period);
            }

            private void RaiseEvent(object state)
            {
                Common.Utils.EventUtil.Raise(handler, this, EventArgs.Empty);
            }

            public bool AddHandler(EventHandler value)
            {
                EventHandler prevHandler;
                EventHandler currentHandler = handler;
                // Retries until no other thread has replaced the delegate between reading it and
                // swapping in the combined one.
                do
                {
                    prevHandler = currentHandler;
                    var newHandler = (EventHandler)Delegate.Combine(prevHandler, value);
                    currentHandler =
                        System.Threading.Interlocked.CompareExchange(ref handler, newHandler, prevHandler);
                }
                while (currentHandler != prevHandler);
                // True when this was the first handler; TimerService ignores the result.
                return currentHandler == null;
            }

            public bool RemoveHandler(EventHandler value)
            {
                EventHandler prevHandler;
                EventHandler currentHandler = handler;
                EventHandler newHandler;
                do
                {
                    prevHandler = currentHandler;
                    newHandler = (EventHandler)Delegate.Remove(prevHandler, value);
                    currentHandler =
                        System.Threading.Interlocked.CompareExchange(ref handler, newHandler, prevHandler);
                }
                while (currentHandler != prevHandler);
                // Delegate.Remove yields null once the last handler is gone, and the caller uses
                // that to dispose the timer.
                return newHandler == null;
            }

            public void Dispose()
            {
                timer.Dispose();
            }
        }
    }
}
