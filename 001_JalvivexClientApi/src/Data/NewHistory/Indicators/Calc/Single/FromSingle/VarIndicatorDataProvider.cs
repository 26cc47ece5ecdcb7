/*
 * Computes a rolling population variance of a single-value series over TimePeriods with the
 * library's Variance, and registers VarIndicatorMetadata through the attribute.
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
    [IndicatorMetadata(typeof(VarIndicatorMetadata))]
    public class VarIndicatorDataProvider<TX> : SingleToSingleIndicatorDataProvider<TX> where TX : IComparable
    {
        public VarIndicatorDataProvider(IndicatorDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(settings, historyDataManager)
        {
        }

        /// <summary>
        /// A fixed deviation count of 1 is passed to both Variance and VarianceLookback, so the two
        /// calls see the same parameters.
        /// </summary>
        const double NbDevUnused = 1;
        protected override RetCode Indicator(int startIdx, int endIdx, SingleIndicatorInPoints srcDataPoints, out int begIdx, out int nbElement, SingleIndicatorOutPoints dstDataPoints)
        {
            // The output is the mean of squares minus the square of the mean. With TimePeriods 2,
            // inputs 1,3 give 5-4 = 1.
            return Variance(startIdx, endIdx, srcDataPoints.Indicator, TimePeriods, NbDevUnused, out begIdx, out nbElement, dstDataPoints.Indicator);
        }

        protected override int IndicatorLookback()
        {
            // TimePeriods-1 inputs come before the first variance.
            return VarianceLookback(TimePeriods, NbDevUnused);
        }
    }
}
