/*
 * Exposes the Volume of each parent volume point as a single-value indicator series through
 * SplittingDataProvider. Each point keeps its parent's timestamp, and the parent comes from the
 * history manager using the given settings.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Ohlcv 
{
    using System;
    using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
    using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromMultiple;
    using Jalvivex.ClientApi.Data.NewHistory.Volumes;
    using Jalvivex.Common.Data.Generic;

    [IndicatorMetadata(typeof(VolumePriceMetadata))]
    public class VolumePriceDataProvider : SplittingDataProvider<DateTime, VolumeDataPoint>
    {
        public VolumePriceDataProvider(ParentDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(p => p.Volume, settings, historyDataManager)
        {
        }
    }
}
