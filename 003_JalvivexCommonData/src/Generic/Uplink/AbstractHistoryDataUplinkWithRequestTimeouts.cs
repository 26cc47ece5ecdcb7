/*
 * Adds a timeout to each request of the history uplink. SendRequest registers a timer with the
 * timeout provider under the request id. Any result cancels that timer before the event is raised.
 * If the timer fires first, OnRequestTimeout reports a Timeout result through the same
 * OnRequestSatisfied path, so subclass overrides of that method see timeouts too.
 */
using System;
using Jalvivex.Common.Data.Generic.Provider.Request;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Threading.Timeouts;
using NLog;

namespace Jalvivex.Common.Data.Generic.Uplink
{
    public abstract class AbstractHistoryDataUplinkWithRequestTimeouts<TX, TDataPoint> : AbstractHistoryDataUplink<TX, TDataPoint>
        where TX : IComparable
        where TDataPoint : IDataPoint<TX>
    {
        private readonly ITimeoutProvider timeoutProvider;
        private readonly TimeSpan requestTimeout;
        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        protected AbstractHistoryDataUplinkWithRequestTimeouts(ITimeoutProvider timeoutProvider, TimeSpan requestTimeout)
        {
            this.timeoutProvider = timeoutProvider;
            this.requestTimeout = requestTimeout;
        }

        public override void SendRequest(DataRequest<TX, TDataPoint> dataRequest)
        {
            // A refusal from the provider becomes an exception, so a request never goes on without
            // a timer.
            if (!timeoutProvider.RequestTimeout(dataRequest.RequestId, requestTimeout, OnRequestTimeout))
                throw new InvalidOperationException("Couldn't request timeout with id = " + dataRequest.RequestId);
        }

        protected override void OnRequestSatisfied(Guid id, DataResultType resultType, Func<TDataPoint[]> getPoints)
        {
            timeoutProvider.CancelTimeout(id);
            base.OnRequestSatisfied(id, resultType, getPoints);
        }

        protected virtual void OnRequestTimeout(Guid requestId)
        {
            logger.Debug("Request {0} is timed out", requestId);
            // A null getter is passed, so subscribers get a Timeout result with no way to fetch
            // points.
            OnRequestSatisfied(requestId, DataResultType.Timeout, null);
        }
    }
}
