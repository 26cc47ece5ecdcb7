/*
 * Computes Kaufman's adaptive moving average of a single-value series with the library's Kama over
 * TimePeriods, and registers KamaIndicatorMetadata through the attribute.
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
    [IndicatorMetadata(typeof(KamaIndicatorMetadata))]
    public class KamaIndicatorDataProvider<TX> : SingleToSingleIndicatorDataProvider<TX> where TX : IComparable
    {
        public KamaIndicatorDataProvider(IndicatorDataProviderSettings settings, IHistoryDataManager historyDataManager) 
            : base(settings, historyDataManager)
        {
        }

        protected override RetCode Indicator(int startIdx, int endIdx, SingleIndicatorInPoints srcDataPoints, out int begIdx, out int nbElement, SingleIndicatorOutPoints dstDataPoints)
        {
            // The smoothing adapts at each step from the efficiency ratio: net change over
            // TimePeriods divided by the sum of absolute step changes.
            return Kama(startIdx, endIdx, srcDataPoints.Indicator, TimePeriods, out begIdx, out nbElement, dstDataPoints.Indicator);
        }

        protected override int IndicatorLookback()
        {
            // The lookback is TimePeriods plus any unstable period set in the library, one more
            // than for plain averages; 10 periods with none set gives 10.
            return KamaLookback(TimePeriods);
        }
    }
}
