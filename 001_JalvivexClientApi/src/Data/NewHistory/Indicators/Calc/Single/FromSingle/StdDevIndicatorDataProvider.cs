/*
 * Computes a rolling standard deviation of a single-value series over TimePeriods with the
 * library's StdDev, scaled by a multiplier taken from the provider's settings. Registers
 * StdDevIndicatorMetadata through the attribute.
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
    [IndicatorMetadata(typeof(StdDevIndicatorMetadata))]
    public class StdDevIndicatorDataProvider<TX> : SingleToSingleIndicatorDataProvider<TX> where TX : IComparable
    {
        public StdDevIndicatorDataProvider(IndicatorDataProviderSettings settings, IHistoryDataManager historyDataManager) 
            : base(settings, historyDataManager)
        {
        }

        /// <summary>
        /// The multiplier is looked up in Settings on every access, so the calculation and the
        /// lookback each read the setting's current value.
        /// </summary>
        protected double Multiplier => (double)Settings["Multiplier"];

        protected override RetCode Indicator(int startIdx, int endIdx, SingleIndicatorInPoints srcDataPoints, out int begIdx, out int nbElement, SingleIndicatorOutPoints dstDataPoints)
        {
            // The result is the population standard deviation times Multiplier: a window variance
            // of 4 with Multiplier 2 gives 2*2 = 4.
            return StdDev(startIdx, endIdx, srcDataPoints.Indicator, TimePeriods, Multiplier, out begIdx, out nbElement, dstDataPoints.Indicator);
        }

        protected override int IndicatorLookback()
        {
            // The multiplier does not change how many inputs are skipped; the lookback stays
            // TimePeriods-1.
            return StdDevLookback(TimePeriods, Multiplier);
        }

    }
}
