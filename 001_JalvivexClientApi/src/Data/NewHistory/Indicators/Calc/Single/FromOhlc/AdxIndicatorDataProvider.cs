/*
 * Computes the Average Directional Index from bar high, low and close through TA-Lib's Core.Adx,
 * using the inherited TimePeriods setting, and writes one value per output bar into the single
 * output series.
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
    [IndicatorMetadata(typeof(AdxIndicatorMetadata))]
    public class AdxIndicatorDataProvider : OhlcToSingleIndicatorDataProvider<HlcIndicatorInPoints>
    {
        public AdxIndicatorDataProvider(IndicatorDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(HlcIndicatorExtractor.Instance, settings, historyDataManager)
        {
        }

        protected override Core.RetCode Indicator(int startIdx, int endIdx, HlcIndicatorInPoints srcDataPoints, out int begIdx, out int nbElement, SingleIndicatorOutPoints dstDataPoints)
        {
            // begIdx gives the first input bar that has a value, and nbElement gives how many
            // values were written from output index 0.
            return Core.Adx(startIdx, endIdx, srcDataPoints.High, srcDataPoints.Low, srcDataPoints.Close, TimePeriods,
                out begIdx, out nbElement, dstDataPoints.Indicator);
        }

        /// <summary>
        /// Uses the same TimePeriods as Indicator, so the warm-up count matches the calculation.
        /// </summary>
        protected override int IndicatorLookback()
        {
            return Core.AdxLookback(TimePeriods);
        }
    }
}
