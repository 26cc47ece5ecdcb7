/*
 * Builds an uplink-backed OHLCV provider whose cache is a new RegisteringMemoryOhlcvDataCache, so
 * callers supply only the uplinks. The cache is created from the settings' ticker and from an
 * approximate span for the settings' interval, taken from GetAggregationIntervalApprox. Each
 * provider instance gets its own cache object.
 */
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Uplink;
using Jalvivex.Common.Data.Subscription.Delayed;
using Jalvivex.Common.Time;

namespace Jalvivex.Common.Data.History.Ohlcv
{
  public abstract class BaseOhlcvDataProviderWithMemoryCacheAndUplink<TSettings> : BaseOhlcvDataProviderWithUplink<TSettings>
    where TSettings : ITickerDataProviderSettings, IAggregatedChartDataProviderSettings
  {
    protected BaseOhlcvDataProviderWithMemoryCacheAndUplink(TSettings settings, IDelayedUnsubscriptionManager unsubscriptionManager, IHistoryDataUplink<System.DateTime, OhlcvDataPoint> historyDataUplink,
      IPrintDataUplink<System.DateTime, OhlcvDataPoint> printDataUplink, bool waitForTimedOutData, ITimeService timeService, ITickerInfoProvider tickerInfoProvider, bool alignToMarketNow = true)
      : base(settings, unsubscriptionManager, new RegisteringMemoryOhlcvDataCache(settings.Ticker, OhlcvDataUtils.GetAggregationIntervalApprox(settings.Interval)), historyDataUplink, printDataUplink, waitForTimedOutData, timeService, tickerInfoProvider, alignToMarketNow)
    {
    }
  }
}
