/*
 * Counts market prints, bid/ask quotes and level 1 quotes from the data server and reports the
 * three counts as separate metrics through a one-minute pulser. The handlers only increment
 * counters. The pulser callback sends all three values and then sets them to zero, so each
 * reported number covers the time since the previous report. Dispose disposes the pulser and
 * removes the bus subscriptions.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientApi.Service
{
    public class DataMessagesCountMetricSender : IMessageHandler<MarketPrint>, IMessageHandler<BidAskQuote>, IMessageHandler<Level1Quote>, IDisposable
    {
        private int marketPrintCounter;
        private int bidAskCounter;
        private int level1QuoteCounter;
        private readonly Common.Utils.Pulser pulser;
        private readonly IBus bus;
        private readonly IMetricsSender metricsSender;

        public DataMessagesCountMetricSender(IBus bus, IMetricsSender metricsSender)
        {
            this.bus = bus;
            this.metricsSender = metricsSender;
            // The pulser gets SendDataMessagesCountMetric as its callback and a one-minute
            // interval, and it is started before any subscription is made.
            pulser = new Pulser(SendDataMessagesCountMetric, TimeSpan.FromMinutes(1), false);
            pulser.Start(false);

            bus.Subscribe<MarketPrint>(this, ChannelNames.IsFromDataServer);
            bus.Subscribe<BidAskQuote>(this, ChannelNames.IsFromDataServer);
            bus.Subscribe<Level1Quote>(this, ChannelNames.IsFromDataServer);
        }

        public void Dispose()
        {
            pulser.Dispose();

            bus.Unsubscribe<MarketPrint>(this, ChannelNames.IsFromDataServer);
            bus.Unsubscribe<BidAskQuote>(this, ChannelNames.IsFromDataServer);
            bus.Unsubscribe<Level1Quote>(this, ChannelNames.IsFromDataServer);
        }

        public void Handle(MarketPrint message, IDictionary<string, string[]> headers)
        {
            marketPrintCounter++;
        }

        public void Handle(BidAskQuote message, IDictionary<string, string[]> headers)
        {
            bidAskCounter++;
        }

        public void Handle(Level1Quote message, IDictionary<string, string[]> headers)
        {
            level1QuoteCounter++;
        }

        private void SendDataMessagesCountMetric()
        {
            metricsSender.SendMetric("DataMessagesCount.MarketPrint", marketPrintCounter);
            metricsSender.SendMetric("DataMessagesCount.BidAskQuote", bidAskCounter);
            metricsSender.SendMetric("DataMessagesCount.Level1Quote", level1QuoteCounter);

            // Resetting after sending makes each metric a per-interval count: 120 prints in one
            // interval are reported as 120, and the next interval counts from 0 again.
            marketPrintCounter = 0;
            bidAskCounter = 0;
            level1QuoteCounter = 0;
        }
    }
}
