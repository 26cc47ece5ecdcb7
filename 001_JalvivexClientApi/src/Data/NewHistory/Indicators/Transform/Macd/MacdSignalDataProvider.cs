/*
 * Exposes the signal value of each MacdIndicatorDataPoint as its own series by passing the
 * selector p => p.Signal to SplittingDataProvider; the attribute names MacdSignalMetadata as its
 * metadata.
 */
using System;

using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromMultiple;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Points;
using Jalvivex.Common.Data.Generic;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Macd
{
    [IndicatorMetadata(typeof(MacdSignalMetadata))]
    public class MacdSignalDataProvider<TX> : SplittingDataProvider<TX, MacdIndicatorDataPoint<TX>> where TX : IComparable
    {
        public MacdSignalDataProvider(ParentDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(p => p.Signal, settings, historyDataManager)
        {
        }
    }
}
