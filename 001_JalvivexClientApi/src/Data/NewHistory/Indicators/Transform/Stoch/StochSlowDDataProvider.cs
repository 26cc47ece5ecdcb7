/*
 * Splits a parent stochastic indicator series into two single-line series. One carries each parent
 * point's SlowD value and the other its SlowK value, each at the parent point's timestamp. Both
 * get their parent from the history manager through SplittingDataProvider and rely on it to drop
 * points whose value is null.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Stoch 
{
    using System;
    using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
    using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromMultiple;
    using Jalvivex.ClientApi.Data.NewHistory.Indicators.Points;
    using Jalvivex.Common.Data.Generic;

    [IndicatorMetadata(typeof(StochSlowDMetadata))]
    public class StochSlowDDataProvider : SplittingDataProvider<DateTime, StochIndicatorDataPoint>
    {
        public StochSlowDDataProvider(ParentDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(p => p.SlowD, settings, historyDataManager)
        {
        }
    }

    [IndicatorMetadata(typeof(StochSlowKMetadata))]
    public class StochSlowKDataProvider : SplittingDataProvider<DateTime, StochIndicatorDataPoint>
    {
        public StochSlowKDataProvider(ParentDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(p => p.SlowK, settings, historyDataManager)
        {
        }
    }
}
