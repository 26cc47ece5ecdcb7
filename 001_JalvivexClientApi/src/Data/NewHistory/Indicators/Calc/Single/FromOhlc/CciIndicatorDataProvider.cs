/*
 * Computes the Commodity Channel Index from bar high, low and close through TA-Lib's Core.Cci over
 * the inherited TimePeriods and fills the single output series.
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
    [IndicatorMetadata(typeof(CciIndicatorMetadata))]
    public class CciIndicatorDataProvider : OhlcToSingleIndicatorDataProvider<HlcIndicatorInPoints>
    {
        public CciIndicatorDataProvider(IndicatorDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(HlcIndicatorExtractor.Instance, settings, historyDataManager)
        {
        }

        protected override Core.RetCode Indicator(int startIdx, int endIdx, HlcIndicatorInPoints srcDataPoints, out int begIdx, out int nbElement, SingleIndicatorOutPoints dstDataPoints)
        {
            // TA-Lib writes from destination index 0, sets begIdx to the first input bar with
            // output and sets nbElement to the number of values produced.
            return Core.Cci(startIdx, endIdx, srcDataPoints.High, srcDataPoints.Low, srcDataPoints.Close, TimePeriods, out begIdx,
                out nbElement, dstDataPoints.Indicator);
        }

        /// <summary>
        /// Derived from the same TimePeriods as Indicator, so the leading bars without output match
        /// the calculation.
        /// </summary>
        protected override int IndicatorLookback()
        {
            return Core.CciLookback(TimePeriods);
        }
    }
}
