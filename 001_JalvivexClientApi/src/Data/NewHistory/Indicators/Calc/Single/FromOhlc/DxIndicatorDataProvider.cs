/*
 * Computes the Directional Movement Index from bar high, low and close through TA-Lib's Core.Dx
 * over the inherited TimePeriods and writes one series of values.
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
    [IndicatorMetadata(typeof(DxIndicatorMetadata))]
    public class DxIndicatorDataProvider : OhlcToSingleIndicatorDataProvider<HlcIndicatorInPoints>
    {
        public DxIndicatorDataProvider(IndicatorDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(HlcIndicatorExtractor.Instance, settings, historyDataManager)
        {
        }

        protected override Core.RetCode Indicator(int startIdx, int endIdx, HlcIndicatorInPoints srcDataPoints, out int begIdx, out int nbElement, SingleIndicatorOutPoints dstDataPoints)
        {
            // Results land from destination index 0; begIdx names the first input bar they
            // correspond to, and nbElement says how many there are.
            return Core.Dx(startIdx, endIdx, srcDataPoints.High, srcDataPoints.Low, srcDataPoints.Close, TimePeriods,
                out begIdx, out nbElement, dstDataPoints.Indicator);
        }

        protected override int IndicatorLookback()
        {
            // Reads the same TimePeriods as Indicator, so the reported warm-up length matches the
            // computation.
            return Core.DxLookback(TimePeriods);
        }
    }
}
