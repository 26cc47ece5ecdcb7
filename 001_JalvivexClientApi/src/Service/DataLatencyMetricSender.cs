/*
 * Samples market prints and bid/ask quotes that arrive from the data server and passes every
 * eleventh message of each kind to SendDataLatencyMetric. The constructor subscribes to both
 * message types and Dispose unsubscribes them, so an instance keeps receiving messages until it is
 * disposed. The two kinds keep separate counters, so a burst of one kind does not change how often
 * the other is sampled.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Time;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientApi.Service
{
    public partial class DataLatencyMetricSender : IMessageHandler<MarketPrint>, IMessageHandler<BidAskQuote>, IDisposable
    {
        private const int FrequencyCounterMax = 10;
        private readonly IBus bus;
        private readonly IMetricsSender metricsSender;
        private readonly MarketTimeService marketTimeService;
        /// <summary>
        /// Starts at the maximum so the first message of each kind is sent: message 1 sends and
        /// resets to 0, messages 2 to 11 raise it to 10, and message 12 sends again.
        /// </summary>
        private int marketPrintCounter = FrequencyCounterMax;
        private int bidAskCounter = FrequencyCounterMax;

        public DataLatencyMetricSender(IBus bus, IMetricsSender metricsSender, MarketTimeService marketTimeService)
        {
            this.bus = bus;
            this.metricsSender = metricsSender;
            this.marketTimeService = marketTimeService;
            bus.Subscribe<MarketPrint>(this, ChannelNames.IsFromDataServer);
            bus.Subscribe<BidAskQuote>(this, ChannelNames.IsFromDataServer);
        }

        public void Dispose()
        {
            bus.Unsubscribe<MarketPrint>(this, ChannelNames.IsFromDataServer);
            bus.Unsubscribe<BidAskQuote>(this, ChannelNames.IsFromDataServer);
        }

        public void Handle(MarketPrint message, IDictionary<string, string[]> headers)
        {
            if (marketPrintCounter < FrequencyCounterMax)
            {
                marketPrintCounter++;
            }
            else
            {
                marketPrintCounter = 0;
                this.SendDataLatencyMetric(message);
            }
        }

        public void Handle(BidAskQuote message, IDictionary<string, string[]> headers)
        {
            if (bidAskCounter < FrequencyCounterMax)
            {
                bidAskCounter++;
            }
            else
            {
                bidAskCounter = 0;
                this.SendDataLatencyMetric(message);
            }
        }
    }
}
