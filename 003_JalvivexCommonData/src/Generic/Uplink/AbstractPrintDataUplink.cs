/*
 * Base for print uplinks that push live point updates to one subscriber, each tagged with the part
 * of the print it affects. Attaching or detaching the single ReceivedPointUpdate handler calls the
 * abstract Got/Lost hooks, so subclasses can start or stop their own feed. A second subscriber
 * throws. GotSubscribers and LostSubscribers are separate multicast events. This class raises them
 * only through its protected On methods, never from the subscription accessors.
 */
using System;
using Jalvivex.Common.Data.Generic.Points;

namespace Jalvivex.Common.Data.Generic.Uplink
{
    public abstract class AbstractPrintDataUplink<TX, TDataPoint> : IPrintDataUplink<TX, TDataPoint>
        where TX : IComparable
        where TDataPoint : IDataPoint<TX>
    {
        private EventHandler<PrintPointArgs<TX, TDataPoint>> receivedPointUpdate;

        protected abstract void GotPointUpdateSubscriber();
        protected abstract void LostPointUpdateSubscriber();

        public event EventHandler<PrintPointArgs<TX, TDataPoint>> ReceivedPointUpdate
        {
            add
            {
                if (receivedPointUpdate != null)
                    throw new NotSupportedException("Multiple subscribers aren't supported, yet");
                receivedPointUpdate = value;
                GotPointUpdateSubscriber();
            }
            remove
            {
                // Removal must pass the exact delegate that was added. Removing null while nothing
                // is subscribed passes the check and still calls LostPointUpdateSubscriber.
                if (receivedPointUpdate != value)
                    throw new InvalidOperationException("Unsubscribing event handler that wasn't subscribed");
                receivedPointUpdate = null;
                LostPointUpdateSubscriber();
            }
        }

        protected virtual void OnReceivedPointUpdate(IPointUpdateData<TX, TDataPoint> pointUpdate, PrintDataPart dataPart)
        {
            // Copied to a local so a concurrent unsubscribe cannot null the handler between the
            // check and the call.
            EventHandler<PrintPointArgs<TX, TDataPoint>> handler = receivedPointUpdate;
            if (handler != null)
                handler(this, new PrintPointArgs<TX, TDataPoint>(pointUpdate, dataPart));
        }

        public event EventHandler GotSubscribers;

        protected virtual void OnGotSubscribers()
        {
            EventHandler handler = GotSubscribers;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public event EventHandler LostSubscribers;

        protected virtual void OnLostSubscribers()
        {
            EventHandler handler = LostSubscribers;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
