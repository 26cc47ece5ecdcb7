/*
 * Fills in the cache hooks of the detached OHLCV provider by delegating each one to a single
 * injected IDataCache. Lookups, single-point updates, bulk adds and the combined add-and-read all
 * go to the same cache instance, so the base provider's request and print handling work against
 * one store. None of these methods adds logic of its own.
 */
using System;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Cache;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Data.Generic.Uplink;
using Jalvivex.Common.Data.Subscription.Delayed;
using Jalvivex.Common.Time;

namespace Jalvivex.Common.Data.History.Ohlcv
{
  public abstract class BaseOhlcvDataProviderWithCache<TSettings> : DetachedOhlcvDataProvider<TSettings>
    where TSettings : ITickerDataProviderSettings, IAggregatedChartDataProviderSettings
  {
    private readonly IDataCache<DateTime, OhlcvDataPoint> dataCache;

    protected BaseOhlcvDataProviderWithCache(TSettings settings,
      IDelayedUnsubscriptionManager unsubscriptionManager,
      IDataCache<DateTime, OhlcvDataPoint> dataCache,
      bool waitForTimedOutData, ITimeService timeService, ITickerInfoProvider tickerInfoProvider, bool alignToMarketNow = true)
      : base(settings, unsubscriptionManager, waitForTimedOutData, timeService, tickerInfoProvider, alignToMarketNow)
    {
      this.dataCache = dataCache;
    }

    /// <summary>
    /// The cache alone decides both the returned points and missingInterval; no filtering happens
    /// here.
    /// </summary>
    protected override OhlcvDataPoint[] GetPointsFromCache(DateTime lookupFrom, DateTime lookupTo, DateTime desiredFrom,
      DateTime desiredTo, out DataIntervalBoundaries<DateTime> missingInterval)
    {
      return dataCache.GetPointsFromCache(lookupFrom, lookupTo, desiredFrom, desiredTo, out missingInterval);
    }

    protected override PointChangeAction UpdatePointInCache(ref OhlcvDataPoint point, DateTime updateTime, PrintDataPart dataPart)
    {
      return dataCache.UpdatePointInCache(ref point, updateTime, dataPart);
    }

    protected override void AddPointsIntoCache(StoredDataInterval<DateTime, OhlcvDataPoint> receivedPoints)
    {
      dataCache.AddPoints(receivedPoints);
    }

    protected override OhlcvDataPoint[] AddPointsIntoCacheAndRequest(StoredDataInterval<DateTime, OhlcvDataPoint> receivedPoints,
      DateTime lookupFrom, DateTime lookupTo, DateTime desiredFrom, DateTime desiredTo)
    {
      // Adding and reading happen in one cache call, not as AddPointsIntoCache followed by
      // GetPointsFromCache.
      return dataCache.AddPointsIntoCacheAndRequest(receivedPoints, lookupFrom, lookupTo, desiredFrom, desiredTo);
    }
  }
}
