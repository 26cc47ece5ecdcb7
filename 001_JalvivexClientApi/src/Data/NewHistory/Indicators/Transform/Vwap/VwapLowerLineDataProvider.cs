/*
 * Splits a parent VWAP indicator series into two single-line series. One is built from each
 * point's LowerStandardDeviations value and the other from its UpperStandardDeviations value, each
 * keeping the parent's timestamp. The parent provider is resolved from the settings by the history
 * manager through SplittingDataProvider, and points whose selected value is null are left out.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Vwap 
{
    using System;
    using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
    using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromMultiple;
    using Jalvivex.ClientApi.Data.NewHistory.Indicators.Points;
    using Jalvivex.Common.Data.Generic;

    [IndicatorMetadata(typeof(VwapLowerLineMetadata))]
    public class VwapLowerLineDataProvider : SplittingDataProvider<DateTime, VwapIndicatorDataPoint>
    {
        public VwapLowerLineDataProvider(ParentDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(p => p.LowerStandardDeviations, settings, historyDataManager)
        {
        }
    }

    [IndicatorMetadata(typeof(VwapUpperLineMetadata))]
    public class VwapUpperLineDataProvider : SplittingDataProvider<DateTime, VwapIndicatorDataPoint>
    {
        public VwapUpperLineDataProvider(ParentDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(p => p.UpperStandardDeviations, settings, historyDataManager)
        {
        }
    }
}
