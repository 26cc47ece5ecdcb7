/*
 * Computes an exponential moving average over a single-value series with the library's Ema, using
 * the provider's TimePeriods, and registers EmaIndicatorMetadata through the attribute.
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
    [IndicatorMetadata(typeof(EmaIndicatorMetadata))]
    public class EmaIndicatorDataProvider<TX> : SingleToSingleIndicatorDataProvider<TX> where TX : IComparable
    {
        public EmaIndicatorDataProvider(IndicatorDataProviderSettings settings, IHistoryDataManager historyDataManager) 
            : base(settings, historyDataManager)
        {
        }

        protected override RetCode Indicator(int startIdx, int endIdx, SingleIndicatorInPoints srcDataPoints, out int begIdx, out int nbElement, SingleIndicatorOutPoints dstDataPoints)
        {
            // Ema seeds from the simple average of the first TimePeriods inputs, then weights each
            // newer value by 2/(TimePeriods+1).
            return Ema(startIdx, endIdx, srcDataPoints.Indicator, TimePeriods, out begIdx, out nbElement, dstDataPoints.Indicator);
        }

        protected override int IndicatorLookback()
        {
            // With no unstable period set in the library, this is TimePeriods-1, so 20 periods
            // leaves 19 leading inputs without output.
            return EmaLookback(TimePeriods);
        }

    }
}
