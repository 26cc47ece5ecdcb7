/*
 * Computes each bar's true range through TA-Lib's Core.TrueRange from high, low and the previous
 * close, and writes it into the single output series.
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
    [IndicatorMetadata(typeof(TrIndicatorMetadata))]
    public class TrIndicatorDataProvider : OhlcToSingleIndicatorDataProvider<HlcIndicatorInPoints>
    {
        public TrIndicatorDataProvider(IndicatorDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(HlcIndicatorExtractor.Instance, settings, historyDataManager)
        {
        }

        protected override Core.RetCode Indicator(int startIdx, int endIdx, HlcIndicatorInPoints srcDataPoints, out int begIdx, out int nbElement, SingleIndicatorOutPoints dstDataPoints)
        {
            // True range is the largest of high minus low and the distances from each to the
            // previous close; for example, previous close 10, high 13 and low 11 give 3.
            return Core.TrueRange(startIdx, endIdx, srcDataPoints.High, srcDataPoints.Low, srcDataPoints.Close,
                out begIdx, out nbElement, dstDataPoints.Indicator);
        }

        protected override int IndicatorLookback()
        {
            // Takes no settings; the first bar has no previous close, so TA-Lib reports a lookback
            // of one bar.
            return Core.TrueRangeLookback();
        }
    }
}
