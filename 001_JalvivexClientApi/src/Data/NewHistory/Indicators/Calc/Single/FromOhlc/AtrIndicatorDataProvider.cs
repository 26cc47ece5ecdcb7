/*
 * Computes the Average True Range from bar high, low and close through TA-Lib's Core.Atr over the
 * inherited TimePeriods and writes the result into the single output series.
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
    [IndicatorMetadata(typeof(AtrIndicatorMetadata))]
    public class AtrIndicatorDataProvider : OhlcToSingleIndicatorDataProvider<HlcIndicatorInPoints>
    {
        public AtrIndicatorDataProvider(IndicatorDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(HlcIndicatorExtractor.Instance, settings, historyDataManager)
        {
        }

        protected override Core.RetCode Indicator(int startIdx, int endIdx, HlcIndicatorInPoints srcDataPoints, out int begIdx, out int nbElement, SingleIndicatorOutPoints dstDataPoints)
        {
            // Outputs start at destination index 0; begIdx maps the first one back to its input
            // bar, and nbElement is the count written.
            return Core.Atr(startIdx, endIdx, srcDataPoints.High, srcDataPoints.Low, srcDataPoints.Close, TimePeriods,
                out begIdx, out nbElement, dstDataPoints.Indicator);
        }

        /// <summary>
        /// The warm-up count is taken from the same TimePeriods as Indicator, so the two cannot
        /// drift apart.
        /// </summary>
        protected override int IndicatorLookback()
        {
            return Core.AtrLookback(TimePeriods);
        }
    }
}
