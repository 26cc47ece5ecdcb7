/*
 * Exposes the hist value of each MacdIndicatorDataPoint as its own series by passing the selector
 * p => p.Hist to SplittingDataProvider; the attribute names MacdHistogramMetadata as its metadata.
 */
using System;

using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromMultiple;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Points;
using Jalvivex.Common.Data.Generic;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Macd
{
    [IndicatorMetadata(typeof(MacdHistogramMetadata))]
    public class MacdHistogramDataProvider<TX> : SplittingDataProvider<TX, MacdIndicatorDataPoint<TX>> where TX : IComparable
    {
        public MacdHistogramDataProvider(ParentDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(p => p.Hist, settings, historyDataManager)
        {
        }
    }
}
