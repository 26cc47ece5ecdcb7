/*
 * Base for OHLCV providers of one ticker and interval. The public constructor creates a history
 * uplink that requests bars over the bus and a print uplink that streams live prints from the data
 * service. It hands both to the caching base class and wires the IgnoreBar and IgnorePrint hooks
 * into them. Subclasses override those hooks to drop bars or prints, while the defaults keep
 * everything. Subscriber start and stop signals are forwarded to the print uplink, and decimal
 * digits come from the ticker's level-1 quote.
 */
using System;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Data.Generic.Uplink;
using Jalvivex.Common.Data.History;
using Jalvivex.Common.Data.History.Ohlcv;
using Jalvivex.Common.Data.Subscription.Delayed;
using Jalvivex.Common.Service;
using Jalvivex.Common.Time;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientApi.Data.NewHistory.Ohlcv
{
    public abstract class BaseOhlcvDataProvider<TSettings> : BaseOhlcvDataProviderWithMemoryCacheAndUplink<TSettings>
        where TSettings : ITickerDataProviderSettings, IAggregatedChartDataProviderSettings
    {
        private readonly TSettings settings;
        private readonly ILevel1PushProvider level1Provider;
        private readonly ClientApiOhlcvPrintDataUplink printDataUplink;

        /// <summary>
        /// Chaining to the private constructor lets the newly created print uplink be both stored
        /// in a field and passed to the base.
        /// </summary>
        protected BaseOhlcvDataProvider(TSettings settings, IBus bus, IDataService dataService, ILevel1PushProvider level1Provider,
            IDelayedUnsubscriptionManager unsubscriptionManager, ITimeService timeService, ISymbolsService symbolsService, IResponseService responseService)
            : this(settings, level1Provider, unsubscriptionManager,
                new ClientApiOhlcvHistoryDataUplink(settings.Ticker, settings.Interval, bus, responseService),
                new ClientApiOhlcvPrintDataUplink(settings.Ticker, settings.Interval, dataService),
                timeService,
                symbolsService)
        {
        }

        /// <summary>
        /// symbolsService reaches the base as its ITickerInfoProvider.
        /// </summary>
        private BaseOhlcvDataProvider(TSettings settings, ILevel1PushProvider level1Provider, IDelayedUnsubscriptionManager unsubscriptionManager,
            ClientApiOhlcvHistoryDataUplink historyDataUplink, ClientApiOhlcvPrintDataUplink printDataUplink, ITimeService timeService,
            ITickerInfoProvider tickerInfoProvider)
            : base(settings, unsubscriptionManager, historyDataUplink, printDataUplink, false, timeService, tickerInfoProvider, false)
        {
            this.settings = settings;
            this.level1Provider = level1Provider;
            this.printDataUplink = printDataUplink;

            // These virtual method groups bind to the subclass overrides, so the uplinks filter
            // with whatever the concrete provider defines.
            historyDataUplink.IgnoreBar = IgnoreBar;
            printDataUplink.IgnorePrint = IgnorePrint;
        }

        public override IDisposable GetDecimalDigits(DecimalDigitsHandler<DateTime> dataHandler)
        {
            // The X digit count is reported as -1, and the Y digits come from the quote.
            return level1Provider.FindLevel1Quote(settings.Ticker, delegate(string ticker, Level1Quote quote) { dataHandler(this, -1, quote.GetDecimals()); });
        }

        protected override void OnGotInternalSubscribers()
        {
            // Live prints are only needed while someone subscribes, so the print uplink is told to
            // start.
            printDataUplink.SignalGotSubscribers();
        }

        protected override void OnNoMoreInternalSubscribers()
        {
            // The counterpart of the call above, telling the print uplink to stop.
            printDataUplink.SignalLostSubscribers();
        }

        /// <summary>
        /// The default keeps every print.
        /// </summary>
        protected virtual bool IgnorePrint(MarketPrint marketPrint)
        {
            return false;
        }

        /// <summary>
        /// The default keeps every bar, although zero bars are still dropped by the history uplink.
        /// </summary>
        protected virtual bool IgnoreBar(BarChart bar)
        {
            return false;
        }
    }
}
