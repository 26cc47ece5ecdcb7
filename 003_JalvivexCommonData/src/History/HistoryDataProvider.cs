/*
 * Fixes the X axis of the generic data provider to DateTime, so time-keyed history providers share
 * one base; the constructor only passes the settings on.
 */
using System;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.Generic.Provider;

namespace Jalvivex.Common.Data.History
{
  /// <summary>Base implementation for a date-time based history data provider</summary>
  public abstract class HistoryDataProvider<TDataPoint, TSettings>
    : AbstractDataProvider<DateTime, TDataPoint, TSettings>
    where TDataPoint : IDataPoint<DateTime>
    where TSettings : IDataProviderSettings
  {
    protected HistoryDataProvider(TSettings settings)
      : base(settings)
    {
    }
  }
}
