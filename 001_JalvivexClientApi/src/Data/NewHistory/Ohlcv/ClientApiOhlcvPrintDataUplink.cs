/*
 * Turns live market prints for one ticker into OHLCV point updates. It subscribes to the data
 * service when the first point-update subscriber appears and unsubscribes when the last one
 * leaves. Each print that the filter keeps becomes an Updated point change, tagged with a data
 * part derived from the market and the print.
 */
using System;
using Jalvivex.ClientApi.Data.Events;
using Jalvivex.Common.Data;
using Jalvivex.Common.Data.Generic.Cache;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.Generic.Uplink;
using Jalvivex.Common.Data.History.Ohlcv;
using Jalvivex.Common.Data.Subscription;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientApi.Data.NewHistory.Ohlcv
{
    public class ClientApiOhlcvPrintDataUplink : SignalForwardingPrintDataUplink<DateTime, OhlcvDataPoint>
    {
        private readonly string ticker;
        private readonly ChartIntervals interval;
        private readonly Config.Enums.MajorMarkets market;
        private readonly IDataService dataService;
        private Func<MarketPrint, bool> ignorePrint;

        public ClientApiOhlcvPrintDataUplink(string ticker, ChartIntervals interval, IDataService dataService)
        {
            this.dataService = dataService;
            this.ticker = ticker;
            this.interval = interval;
            // The market is derived once from the ticker and reused for every print.
            market = SymbolUtils.GetMarket(ticker);
        }

        public Func<MarketPrint, bool> IgnorePrint { set { ignorePrint = value; } }

        protected override void GotPointUpdateSubscriber()
        {
            try
            {
                // A DataSubscriptionError is swallowed, leaving no prints flowing and no error
                // raised to the caller.
                dataService.SubscribeMarketPrint(ticker, HandleMarketPrint);
            }
            catch(DataSubscriptionError) { }
        }

        protected override void LostPointUpdateSubscriber()
        {
            // The same method group used to subscribe is passed to unsubscribe.
            dataService.UnsubscribeMarketPrint(ticker, HandleMarketPrint);
        }

        private void HandleMarketPrint(object sender, MarketPrintEventArgs marketPrintArgs)
        {
            var marketPrint = marketPrintArgs.Print;
            // The filter is invoked without a null check, so it relies on IgnorePrint having been
            // set, as BaseOhlcvDataProvider does.
            if (ignorePrint(marketPrint)) return;
            
            var changePoint = new OhlcvDataPoint(marketPrint);

            OnReceivedPointUpdate(new OhlcvPointChangeData(changePoint, PointChangeAction.Updated), PrintDataPartUtil.GetDataPart(market, marketPrint));
        }
    }
}
