/*
 * Defines four providers, each exposing one price field of a parent OHLC series as a single-value
 * indicator series. Each passes a selector lambda to SplittingDataProvider. That base gets the
 * parent from the history manager using the given settings and maps every parent point to a point
 * with the same timestamp and the selected value. The IndicatorMetadata attribute ties each class
 * to its metadata type.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Ohlcv
{
    using System;
    using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
    using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromMultiple;
    using Jalvivex.ClientApi.Data.NewHistory.Ohlc;
    using Jalvivex.Common.Data.Generic;

    [IndicatorMetadata(typeof(ClosePriceMetadata))]
    public class ClosePriceDataProvider : SplittingDataProvider<DateTime, OhlcDataPoint>
    {
        /// <summary>
        /// The selector's result is taken as double?, and a null result drops that bar from the
        /// output instead of producing a point.
        /// </summary>
        public ClosePriceDataProvider(ParentDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(p => p.Close, settings, historyDataManager)
        {
        }
    }

    [IndicatorMetadata(typeof(HighPriceMetadata))]
    public class HighPriceDataProvider : SplittingDataProvider<DateTime, OhlcDataPoint>
    {
        public HighPriceDataProvider(ParentDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(p => p.High, settings, historyDataManager)
        {
        }
    }

    [IndicatorMetadata(typeof(LowPriceMetadata))]
    public class LowPriceDataProvider : SplittingDataProvider<DateTime, OhlcDataPoint>
    {
        public LowPriceDataProvider(ParentDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(p => p.Low, settings, historyDataManager)
        {
        }
    }

    [IndicatorMetadata(typeof(OpenPriceMetadata))]
    public class OpenPriceDataProvider : SplittingDataProvider<DateTime, OhlcDataPoint>
    {
        public OpenPriceDataProvider(ParentDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(p => p.Open, settings, historyDataManager)
        {
        }
    }
}
