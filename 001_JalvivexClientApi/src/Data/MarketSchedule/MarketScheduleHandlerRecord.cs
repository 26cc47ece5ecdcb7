/*
 * Wraps a callback for one market's trade schedule events so callers can invoke it and later
 * detach it by disposing the record, which raises Disposed for any listener.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientApi.Data.MarketSchedule
{
    public class MarketScheduleHandlerRecord : IDisposable
    {
        private readonly Action<IEnumerable<TradeScheduleEvent>> marketScheduleHandler;
        private Thread threadOfDisposal;
        private string disposalStackTrace;

        public MarketScheduleHandlerRecord(Action<IEnumerable<TradeScheduleEvent>> marketScheduleHandler, MajorMarkets market)
        {
            this.marketScheduleHandler = marketScheduleHandler;
            Market = market;
        }

        public MajorMarkets Market { get; set; }

        public Action<IEnumerable<TradeScheduleEvent>> MarketScheduleHandler
        {
            get { return marketScheduleHandler; }
        }

        /// <summary>
        /// Runs the stored delegate synchronously on the calling thread, and any exception from it
        /// propagates to the caller.
        /// </summary>
        public void CallHandler(IEnumerable<TradeScheduleEvent> events)
        {
            this.marketScheduleHandler(events);
        }

        public event EventHandler Disposed;

        protected virtual void OnDisposed()
        {
            // Copying to a local stops a subscriber that unsubscribes on another thread between
            // the null check and the call from causing a NullReferenceException.
            EventHandler handler = Disposed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            // Either recorded value marks the record as disposed; both are set before OnDisposed
            // runs, so a Disposed listener that calls Dispose again gets this exception.
            if (threadOfDisposal != null || disposalStackTrace != null)
                throw new InvalidOperationException("This record can be disposed only once.");

            threadOfDisposal = Thread.CurrentThread;
            disposalStackTrace = Environment.StackTrace;

            OnDisposed();
        }
    }
}
