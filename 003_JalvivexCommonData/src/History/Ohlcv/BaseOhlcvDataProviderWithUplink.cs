/*
 * Connects the cached OHLCV provider to two uplinks. History requests go out through the history
 * uplink, and their results come back through its RequestSatisfied event, while live bar updates
 * arrive through the print uplink. Subscriber changes on the print uplink become the base's
 * OnGotSubscribers and OnNoMoreSubscribers calls. The base decides when the response and print
 * handlers are attached or detached, through the Subscribe and Unsubscribe overrides.
 */
using System;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Cache;
using Jalvivex.Common.Data.Generic.Provider.Request;
using Jalvivex.Common.Data.Generic.Uplink;
using Jalvivex.Common.Data.Subscription.Delayed;
using Jalvivex.Common.Time;

namespace Jalvivex.Common.Data.History.Ohlcv
{
  public abstract class BaseOhlcvDataProviderWithUplink<TSettings> : BaseOhlcvDataProviderWithCache<TSettings>
    where TSettings : ITickerDataProviderSettings, IAggregatedChartDataProviderSettings
  {
    private readonly IHistoryDataUplink<DateTime, OhlcvDataPoint> historyDataUplink;
    private readonly IPrintDataUplink<DateTime, OhlcvDataPoint> printDataUplink;

    protected BaseOhlcvDataProviderWithUplink(TSettings settings, 
      IDelayedUnsubscriptionManager unsubscriptionManager,
      IDataCache<DateTime, OhlcvDataPoint> dataCache,
      IHistoryDataUplink<DateTime, OhlcvDataPoint> historyDataUplink, IPrintDataUplink<DateTime, OhlcvDataPoint> printDataUplink,
      bool waitForTimedOutData, ITimeService timeService, ITickerInfoProvider tickerInfoProvider, bool alignToMarketNow = true)
      : base(settings, unsubscriptionManager, dataCache, waitForTimedOutData, timeService, tickerInfoProvider, alignToMarketNow)
    {
      this.historyDataUplink = historyDataUplink;
      this.printDataUplink = printDataUplink;
      // These subscriber handlers are attached in the constructor and never detached, unlike the
      // response and print handlers below.
      printDataUplink.GotSubscribers += OnPrintDataUplinkGotSubscribers;
      printDataUplink.LostSubscribers += OnPrintDataUplinkLostSubscribers;
    }

    private void OnPrintDataUplinkGotSubscribers(object sender, EventArgs e)
    {
      OnGotSubscribers();
    }

    private void OnPrintDataUplinkLostSubscribers(object sender, EventArgs e)
    {
      OnNoMoreSubscribers();
    }

    protected override void SendRequest(DataRequest<DateTime, OhlcvDataPoint> dataRequest)
    {
      // The base step runs first, and only then does the request leave through the uplink.
      base.SendRequest(dataRequest);
      historyDataUplink.SendRequest(dataRequest);
    }

    protected override void SubscribeForResponse()
    {
      historyDataUplink.RequestSatisfied += OnUplinkRequestSatisfied;
    }

    protected override void UnsubscribeFromResponse()
    {
      historyDataUplink.RequestSatisfied -= OnUplinkRequestSatisfied;
    }

    private void OnUplinkRequestSatisfied(object sender, RequestResultArgs<DateTime, OhlcvDataPoint> e)
    {
      // Results are matched by Id in HandleRequestResult, and the data getter is forwarded without
      // being evaluated.
      HandleRequestResult(e.Id, e.ResultType, e.GetData);
    }

    protected override void SubscribeForPrints()
    {
      printDataUplink.ReceivedPointUpdate += OnDataUplinkReceivedPointUpdate;
    }

    protected override void UnsubscribeFromPrints()
    {
      printDataUplink.ReceivedPointUpdate -= OnDataUplinkReceivedPointUpdate;
    }

    private void OnDataUplinkReceivedPointUpdate(object sender, PrintPointArgs<DateTime, OhlcvDataPoint> printPointArgs)
    {
      // Only the data point and the data part are forwarded; the other members of the update are
      // not used.
      HandlePrintData(printPointArgs.PointUpdate.DataPoint, printPointArgs.DataPart);
    }
  }
}
