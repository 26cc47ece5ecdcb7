/*
 * Computes the rolling highest value of a single-value series over the last TimePeriods inputs
 * with the library's Max, and registers MaxIndicatorMetadata through the attribute.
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
    [IndicatorMetadata(typeof(MaxIndicatorMetadata))]
    public class MaxIndicatorDataProvider<TX>:SingleToSingleIndicatorDataProvider<TX> where TX:IComparable
    {
        public MaxIndicatorDataProvider(IndicatorDataProviderSettings settings, IHistoryDataManager historyDataManager) 
            : base(settings, historyDataManager)
        {
        }

        protected override RetCode Indicator(int startIdx, int endIdx, SingleIndicatorInPoints srcDataPoints, out int begIdx, out int nbElement, SingleIndicatorOutPoints dstDataPoints)
        {
            // Each output is the maximum of the window that ends at its input index. With
            // TimePeriods 3, inputs 1,5,2,4 give the outputs 5 and 5.
            return Max(startIdx, endIdx, srcDataPoints.Indicator, TimePeriods, out begIdx, out nbElement, dstDataPoints.Indicator);
        }

        protected override int IndicatorLookback()
        {
            // TimePeriods-1 inputs come before the first full window, so that many leading inputs
            // have no result.
            return MaxLookback(TimePeriods);
        }

    }
}
