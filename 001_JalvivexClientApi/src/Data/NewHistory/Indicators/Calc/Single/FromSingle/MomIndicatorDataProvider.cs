/*
 * Computes momentum for a single-value series with the library's Mom: each value minus the value
 * TimePeriods inputs earlier. Registers MomIndicatorMetadata through the attribute.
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
    [IndicatorMetadata(typeof(MomIndicatorMetadata))]
    public class MomIndicatorDataProvider<TX> : SingleToSingleIndicatorDataProvider<TX> where TX : IComparable
    {
        public MomIndicatorDataProvider(IndicatorDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(settings, historyDataManager)
        {
        }

        protected override RetCode Indicator(int startIdx, int endIdx, SingleIndicatorInPoints srcDataPoints, out int begIdx, out int nbElement, SingleIndicatorOutPoints dstDataPoints)
        {
            // With TimePeriods 2, inputs 10,12,15 give one output: 15-10 = 5.
            return Mom(startIdx, endIdx, srcDataPoints.Indicator, TimePeriods, out begIdx, out nbElement, dstDataPoints.Indicator);
        }

        protected override int IndicatorLookback()
        {
            // The lookback is TimePeriods itself, not TimePeriods-1, because the first output
            // needs a value that many steps back.
            return MomLookback(TimePeriods);
        }
    }
}
