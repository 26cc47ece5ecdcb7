/*
 * Specializes the forwarding provider for history data where both this provider and its parent are
 * keyed by DateTime. It can be built from parent settings plus a history data manager, or from an
 * existing parent provider. Both paths go straight to the base constructor.
 */
using System;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Data.Generic.Provider.Fwd;

namespace Jalvivex.Common.Data.History
{
  public abstract class HistoryForwardingDataProvider<TDataPoint, TParentDataPoint, TParentDataProvider, TParentDataProviderSettings, TSettings>
    : ForwardingDataProvider<DateTime, TDataPoint, DateTime, TParentDataPoint, TParentDataProvider, TSettings>
    where TDataPoint : struct, IDataPoint<DateTime>
    where TParentDataPoint : struct, IDataPoint<DateTime>
    where TParentDataProvider : IHistoryDataProvider<DateTime, TParentDataPoint, TParentDataProviderSettings>
    where TParentDataProviderSettings : IDataProviderSettings
    where TSettings : IDataProviderSettings
  {
    protected HistoryForwardingDataProvider(TSettings settings, TParentDataProviderSettings parentProviderSettings, IHistoryDataManager historyDataManager)
      : base(settings, parentProviderSettings, historyDataManager)
    {
    }

    protected HistoryForwardingDataProvider(TSettings settings, TParentDataProvider parentDataProvider) :
      base(settings, parentDataProvider)
    {
    }

    /// <summary>
    /// Parent and child share the same time axis, so X values pass through unchanged.
    /// </summary>
    protected override DateTime ConvertX(DateTime x)
    {
      return x;
    }
  }
}
