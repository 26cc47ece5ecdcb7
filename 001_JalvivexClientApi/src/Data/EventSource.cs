/*
 * A multicast event handler that can be changed from several threads without locks. Adds, removes
 * and clear-all replace the delegate with compare-and-swap loops that retry until no other thread
 * has changed it in between. Raising and counting read a single snapshot of the delegate.
 */
using System;
using System.Threading;

namespace Jalvivex.ClientApi.Data
{
    public class EventSource<T> where T : EventArgs
    {
        private EventHandler<T> handler;

        public EventSource() { }

        public EventSource(EventHandler<T> handler)
        {
            this.handler = handler;
        }

        public bool AddHandler(EventHandler<T> value)
        {
            EventHandler<T> comparand, newValue;
            do
            {
                comparand = this.handler;
                // If another thread swaps the delegate between this read and the CompareExchange,
                // the exchange fails and the loop retries on the new value, so no concurrent add
                // or remove is lost.
                newValue = (EventHandler<T>)Delegate.Combine(comparand, value);
            } while (
            !object.ReferenceEquals(
                Interlocked.CompareExchange<EventHandler<T>>(ref this.handler, newValue, comparand),
                comparand));
            // True only when this handler is the first one added.
            return comparand == null;
        }

        public bool RemoveHandler(EventHandler<T> value)
        {
            EventHandler<T> comparand, newValue;
            do
            {
                comparand = this.handler;
                // Delegate.Remove removes the last occurrence of the handler, so a handler added
                // twice must be removed twice.
                newValue = (EventHandler<T>)Delegate.Remove(comparand, value);
            } while (
                !object.ReferenceEquals(
                Interlocked.CompareExchange<EventHandler<T>>(ref this.handler, newValue, comparand),
                comparand));
            // True when no handlers remain after the removal.
            return newValue == null;
        }

        public EventSource<T> RemoveAllHandlers()
        {
            EventHandler<T> comparand;
            EventHandler<T> oldValue;
            do
            {
                comparand = this.handler;
                oldValue = Interlocked.CompareExchange<EventHandler<T>>(ref this.handler, null, comparand);
            } while (!object.ReferenceEquals(oldValue, comparand));
            // Handlers are moved atomically to a new source, so the caller can still raise them
            // once while this source starts empty.
            return new EventSource<T>(oldValue);
        }

        public bool HasHandlers => this.handler != null;

        public void RaiseEvent(T args)
        {
            // The local copy keeps a concurrent removal from nulling the delegate between the
            // check and the invoke.
            var copyOfHandler = handler;
            copyOfHandler?.Invoke(this, args);
        }

        public void RaiseEvent(Object sender, T args)
        {
            var copyOfHandler = handler;
            copyOfHandler?.Invoke(sender, args);
        }

        public int Count
        {
            get
            {
                var copyOfHandler = handler;
                return copyOfHandler?.GetInvocationList().Length ?? 0;
            }
        }
    }
}
