/*
 * Provider whose metadata attribute names VwapMiddleLineMetadata; it passes SplittingDataProvider
 * a selector that takes the Indicator member of each VwapIndicatorDataPoint, along with the parent
 * settings and the history manager.
 */
using System;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Points;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform;
using Jalvivex.Common.Data.Generic;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Multiple.FromOhlc {
    [IndicatorMetadataAttribute(typeof(Single.FromMultiple.VwapMiddleLineMetadata))]
    public class VwapMiddleIndicatorDataProvider : SplittingDataProvider<DateTime, VwapIndicatorDataPoint> {
        public VwapMiddleIndicatorDataProvider(ParentDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(p => p.Indicator, settings, historyDataManager) { }
    }
}
