/*
 * Exposes the main indicator value of each MacdIndicatorDataPoint as its own series by passing the
 * selector p => p.Indicator to SplittingDataProvider; the attribute names MacdIndMetadata as its
 * metadata.
 */
using System;

using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromMultiple;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Points;
using Jalvivex.Common.Data.Generic;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Macd
{
    [IndicatorMetadata(typeof(MacdIndMetadata))]
    public class MacdIndDataProvider<TX> : SplittingDataProvider<TX, MacdIndicatorDataPoint<TX>> where TX : IComparable
    {
        public MacdIndDataProvider(ParentDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(p => p.Indicator, settings, historyDataManager)
        {
        }
    }
}
