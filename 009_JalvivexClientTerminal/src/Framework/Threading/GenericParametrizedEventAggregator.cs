/*
 * Wraps a private .NET event as an Rx observable of event patterns, so producers call RaiseEvent
 * and consumers subscribe to EventAggregator. The scheduler given to Observable.FromEventPattern
 * runs the adding and removing of the event handler, and the parameterless constructor takes that
 * scheduler from the constructing thread's context.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Framework.Threading
{
    public class GenericParametrizedEventAggregator<TArgs> where TArgs : EventArgs
    {
        private readonly IObservable<System.Reactive.EventPattern<TArgs>> eventAggregator;

        public GenericParametrizedEventAggregator()
            : this(GetSchedulerForCurrentContext())
        {
        }

        public GenericParametrizedEventAggregator(IScheduler scheduler)
        {
            eventAggregator = Observable.FromEventPattern<TArgs>(h => Event += h, h => Event -= h, scheduler);
        }

        private event EventHandler<TArgs> Event;

        public IObservable<System.Reactive.EventPattern<TArgs>> EventAggregator
        {
            get { return eventAggregator; }
        }

        public void RaiseEvent(object sender, TArgs e)
        {
            EventUtil.Raise(Event, sender, e);
        }

        private static IScheduler GetSchedulerForCurrentContext()
        {
            SynchronizationContext context = SynchronizationContext.Current;
            // With a SynchronizationContext, such as a UI thread's, alwaysPost false lets work
            // already on that context run inline; without one, ImmediateScheduler runs it on the
            // calling thread.
            if (context != null)
            {
                return new SynchronizationContextScheduler(context, false);
            }
            return ImmediateScheduler.Instance;
        }
    }
}
