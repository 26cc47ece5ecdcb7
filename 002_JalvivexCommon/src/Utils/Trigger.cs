/*
 * Runs an action once, the first time a condition holds. The condition is checked whenever a
 * subscribed event fires and once right after subscribing. The first check to see the condition
 * true, or Cancel, marks the trigger completed under a lock, unsubscribes the handler and settles
 * the Task. Exceptions from the action are logged and fault the Task.
 */
using System;
using System.Threading.Tasks;
using NLog;

namespace Jalvivex.Common.Utils
{
    public class Trigger<THandler> : IDisposable
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly Func<bool> condition;
        private readonly Action<THandler> unsubscribe;
        private readonly Action act;
        private readonly object sync = new object();
        private readonly TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();
        private readonly THandler checkAndActAsHandler;
        private bool completed;

        public Trigger(Func<bool> condition, Action act, Func<Action, THandler> handlerFactory, Action<THandler> subscribe, Action<THandler> unsubscribe)
        {
            this.condition = condition;
            this.unsubscribe = unsubscribe;
            this.act = act;
            // The factory wraps CheckAndAct in whatever handler type the event source needs, and
            // that same instance is used later to unsubscribe.
            checkAndActAsHandler = handlerFactory(CheckAndAct);
            subscribe(checkAndActAsHandler);

            // Subscribing before this first check means a change after subscription is caught by
            // the handler, and a condition already true fires at once inside the constructor.
            CheckAndAct();
        }

        public Task Task { get { return taskSource.Task; } }

        void IDisposable.Dispose()
        {
            Cancel();
        }

        public void Cancel()
        {
            // The unlocked check is a fast exit. The locked re-check ensures only one of Cancel
            // and CheckAndAct wins, so unsubscribe and task completion each happen once.
            if (completed)
                return;

            lock (sync)
            {
                if (completed)
                    return;
                completed = true;
            }

            unsubscribe(checkAndActAsHandler);
            taskSource.SetCanceled();
        }

        private void CheckAndAct()
        {
            if (completed)
                return;

            // The condition is evaluated outside the lock, so it may run on several threads at
            // once, but only the first to set completed goes on to act.
            if (condition())
            {
                lock (sync)
                {
                    if (completed)
                        return;
                    completed = true;
                }

                // The handler is removed before the action runs, so events raised by the action do
                // not re-enter the trigger.
                unsubscribe(checkAndActAsHandler);

                try
                {
                    act();
                    taskSource.SetResult(true);
                }
                catch (Exception exception)
                {
                    logger.Error(exception, "Trigger exception");
                    // The failure is not rethrown to the event source; it is available only
                    // through the faulted Task and the log.
                    taskSource.SetException(exception);
                }
            }
        }
    }
}
