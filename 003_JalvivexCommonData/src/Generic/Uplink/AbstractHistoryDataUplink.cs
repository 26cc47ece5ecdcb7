/*
 * Base for history uplinks that take data requests and report each result through an event with a
 * single subscriber. Subclasses implement SendRequest, and the Got/Lost hooks tell them when the
 * one handler attaches or detaches. When a result is ready, they call OnRequestSatisfied, which
 * wraps the request id, the result type and a deferred point getter into event args. Adding a
 * second handler, or removing a handler that is not the current one, throws.
 */
using System;
using Jalvivex.Common.Data.Generic.Provider.Request;
using Jalvivex.Common.Data.Generic.Points;

namespace Jalvivex.Common.Data.Generic.Uplink
{
    public abstract class AbstractHistoryDataUplink<TX, TDataPoint> : IHistoryDataUplink<TX, TDataPoint> 
        where TX : IComparable
        where TDataPoint : IDataPoint<TX>
    {
        private EventHandler<RequestResultArgs<TX, TDataPoint>> requestSatisfied;

        public abstract void SendRequest(DataRequest<TX, TDataPoint> dataRequest);

        protected abstract void GotRequestResultSubscriber();
        protected abstract void LostRequestResultSubscriber();

        public event EventHandler<RequestResultArgs<TX, TDataPoint>> RequestSatisfied
        {
            add
            {
                if (requestSatisfied != null)
                    throw new NotSupportedException("Multiple subscribers aren't supported, yet");
                requestSatisfied = value;
                GotRequestResultSubscriber();
            }
            remove
            {
                if (requestSatisfied != value)
                    throw new InvalidOperationException("Unsubscribing event handler that wasn't subscribed");
                requestSatisfied = null;
                LostRequestResultSubscriber();
            }
        }

        protected virtual void OnRequestSatisfied(Guid id, DataResultType resultType, Func<TDataPoint[]> getPoints)
        {
            // The field is read once, so a concurrent remove cannot null it between the check and
            // the call.
            EventHandler<RequestResultArgs<TX, TDataPoint>> handler = requestSatisfied;
            if (handler != null)
                handler(this, new RequestResultArgs<TX, TDataPoint>(id, resultType, getPoints));
        }
    }
}
