/*
 * Computes the rolling lowest value of a single-value series over the last TimePeriods inputs with
 * the library's Min, and registers MinIndicatorMetadata through the attribute.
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
    [IndicatorMetadata(typeof(MinIndicatorMetadata))]
    public class MinIndicatorDataProvider<TX>:SingleToSingleIndicatorDataProvider<TX> where TX:IComparable
    {
        public MinIndicatorDataProvider(IndicatorDataProviderSettings settings, IHistoryDataManager historyDataManager) 
            : base(settings, historyDataManager)
        {
        }

        protected override RetCode Indicator(int startIdx, int endIdx, SingleIndicatorInPoints srcDataPoints, out int begIdx, out int nbElement, SingleIndicatorOutPoints dstDataPoints)
        {
            // Each output is the minimum of the window that ends at its input index. With
            // TimePeriods 3, inputs 4,1,3,2 give the outputs 1 and 1.
            return Min(startIdx, endIdx, srcDataPoints.Indicator, TimePeriods, out begIdx, out nbElement, dstDataPoints.Indicator);
        }

        protected override int IndicatorLookback()
        {
            // TimePeriods-1 leading inputs precede the first complete window and get no output.
            return MinLookback(TimePeriods);
        }
    }
}
