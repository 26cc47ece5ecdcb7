/*
 * Collapses bursts of RaiseEvent calls into single EventRaised notifications using Rx Throttle.
 * Each call restarts a dueTime timer, and only once dueTime passes without another call is the
 * last event forwarded; with 200 ms, calls at 0, 100 and 150 ms yield one EventRaised near 350 ms.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Jalvivex.ClientTerminal.Framework.Threading
{
    public class ThrottlingWrapper : IDisposable
    {
        private readonly TimeSpan dueTime;

        private readonly IObservable<System.Reactive.EventPattern<EventArgs>> eventAggregator;

        private readonly IDisposable control;

        public ThrottlingWrapper(TimeSpan dueTime)
        {
            this.dueTime = dueTime;
            eventAggregator = Observable.FromEventPattern<EventHandler, EventArgs>(h => InnerEvent += h, h => InnerEvent -= h);
            // The subscription lasts until Dispose, after which InnerEvent has no handler and
            // RaiseEvent does nothing; EventRaised is invoked from the timer's thread, not from
            // the caller of RaiseEvent.
            control = eventAggregator.Throttle(dueTime).Subscribe(args => OnEventRaised(args.Sender, args.EventArgs));
        }

        public event EventHandler EventRaised;

        private event EventHandler InnerEvent;

        public void RaiseEvent()
        {
            EventHandler handler = InnerEvent;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        public void Dispose()
        {
            control.Dispose();
        }

        private void OnEventRaised(object sender, EventArgs args)
        {
            EventHandler handler = EventRaised;
            if (handler != null)
            {
                handler(sender, args);
            }
        }
    }
}
