/*
 * Computes each bar's average of open, high, low and close through TA-Lib's Core.AvgPrice and
 * writes it into the single output series. It uses the open price too, so it takes the four-field
 * OHLC extractor.
 */
using System;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.Extractors;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.InPoints;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.OutPoints;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromOhlc;
using Jalvivex.Common.Data.Generic;
using TicTacTec.TA.Library;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Single.FromOhlc
{
    [IndicatorMetadata(typeof(AvgPriceIndicatorMetadata))]
    public class AvgPriceIndicatorDataProvider : OhlcToSingleIndicatorDataProvider<OhlcIndicatorInPoints>
    {
        public AvgPriceIndicatorDataProvider(IndicatorDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(OhlcIndicatorExtractor.Instance, settings, historyDataManager)
        {
        }

        protected override Core.RetCode Indicator(int startIdx, int endIdx, OhlcIndicatorInPoints srcDataPoints, out int begIdx, out int nbElement, SingleIndicatorOutPoints dstDataPoints)
        {
            // Each value depends only on its own bar; for example, open 10, high 14, low 8 and
            // close 12 give 11.
            return Core.AvgPrice(startIdx, endIdx, srcDataPoints.Open, srcDataPoints.High, srcDataPoints.Low,
                srcDataPoints.Close, out begIdx, out nbElement, dstDataPoints.Indicator);
        }

        protected override int IndicatorLookback()
        {
            // Takes no settings, and TA-Lib reports zero here because no earlier bars are needed.
            return Core.AvgPriceLookback();
        }
    }
}
