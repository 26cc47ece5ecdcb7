/*
 * Computes a double exponential moving average over a single-value series with the library's Dema
 * and the configured TimePeriods. The metadata attribute ties the provider to
 * DemaIndicatorMetadata.
 */
using System;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.InPoints;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.OutPoints;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromSingle;
using Jalvivex.Common.Data;
using Jalvivex.Common.Data.Generic;
using TicTacTec.TA.Library;
using static TicTacTec.TA.Library.Core;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Single.FromSingle
{
    [IndicatorMetadata(typeof(DemaIndicatorMetadata))]
    public class DemaIndicatorDataProvider<TX> : SingleToSingleIndicatorDataProvider<TX> where TX : IComparable
    {
        public DemaIndicatorDataProvider(IndicatorDataProviderSettings settings, IHistoryDataManager historyDataManager) 
            : base(settings, historyDataManager)
        {
        }

        protected override RetCode Indicator(int startIdx, int endIdx, SingleIndicatorInPoints srcDataPoints, out int begIdx, out int nbElement, SingleIndicatorOutPoints dstDataPoints)
        {
            // Results are written from index 0 of dstDataPoints.Indicator; begIdx is the input
            // index of the first result and nbElement is the count written.
            return Dema(startIdx, endIdx, srcDataPoints.Indicator, TimePeriods, out begIdx, out nbElement, dstDataPoints.Indicator);
        }

        protected override int IndicatorLookback()
        {
            // The lookback is 2*(TimePeriods-1) inputs: 10 periods gives 18, so the first DEMA
            // value lines up with the nineteenth input.
            return DemaLookback(TimePeriods);
        }
    }
}
