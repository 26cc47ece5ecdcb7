/*
 * Pairs a request id with the events returned for it; the list is kept as passed in, and the
 * subscription context builds its snapshot results with an empty id.
 */
using Jalvivex.Common.TradeSchedule;
using System;
using System.Collections.Generic;

namespace Jalvivex.ClientApi.Data.MarketSchedule
{
    public class MarketScheduleRequestResult
    {
        private readonly Guid requestId;
        private readonly List<TradeScheduleEvent> events;

        public MarketScheduleRequestResult(Guid requestId, List<TradeScheduleEvent> events)
        {
            this.requestId = requestId;
            this.events = events;
        }

        public Guid RequestId => requestId;
        public List<TradeScheduleEvent> Events => events;
    }
}
