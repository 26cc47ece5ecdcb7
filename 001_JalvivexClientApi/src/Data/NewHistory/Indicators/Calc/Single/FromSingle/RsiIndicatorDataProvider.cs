/*
 * Computes the relative strength index of a single-value series over TimePeriods with the
 * library's Rsi, with outputs between 0 and 100. Registers RsiIndicatorMetadata through the
 * attribute.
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
    [IndicatorMetadata(typeof(RsiIndicatorMetadata))]
    public class RsiIndicatorDataProvider<TX> : SingleToSingleIndicatorDataProvider<TX> where TX : IComparable
    {
        public RsiIndicatorDataProvider(IndicatorDataProviderSettings settings, IHistoryDataManager historyDataManager) 
            : base(settings, historyDataManager)
        {
        }

        protected override RetCode Indicator(int startIdx, int endIdx, SingleIndicatorInPoints srcDataPoints, out int begIdx, out int nbElement, SingleIndicatorOutPoints dstDataPoints)
        {
            // Gains and losses each need a previous value, so the first result appears only after
            // TimePeriods changes have been seen.
            return Rsi(startIdx, endIdx, srcDataPoints.Indicator, TimePeriods, out begIdx, out nbElement, dstDataPoints.Indicator);
        }

        protected override int IndicatorLookback()
        {
            // The lookback is TimePeriods plus any unstable period set in the library; 14 periods
            // with none set skips 14 inputs.
            return RsiLookback(TimePeriods);
        }
    }
}
