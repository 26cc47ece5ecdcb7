/*
 * Computes the Parabolic SAR from bar high and low only, so it uses the two-field extractor,
 * through TA-Lib's Core.Sar. Its acceleration step and maximum come from Settings under the public
 * key constants.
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
    [IndicatorMetadata(typeof(SarIndicatorMetadata))]
    public class SarIndicatorDataProvider : OhlcToSingleIndicatorDataProvider<HlIndicatorInPoints>
    {
        public const string AccelerationKey = "Acceleration";
        public const string MaximumKey = "Maximum";

        public SarIndicatorDataProvider(IndicatorDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(HlIndicatorExtractor.Instance, settings, historyDataManager)
        {
        }

        /// <summary>
        /// Both values are unboxed from Settings on each read, so they must be stored as double; a
        /// boxed int would make the cast throw InvalidCastException.
        /// </summary>
        protected double Acceleration
        {
            get { return (double)Settings[AccelerationKey]; }
        }

        protected double Maximum
        {
            get { return (double)Settings[MaximumKey]; }
        }

        protected override Core.RetCode Indicator(int startIdx, int endIdx, HlIndicatorInPoints srcDataPoints, out int begIdx, out int nbElement, SingleIndicatorOutPoints dstDataPoints)
        {
            // Outputs start at destination index 0, with begIdx giving the matching input bar and
            // nbElement the count written.
            return Core.Sar(startIdx, endIdx, srcDataPoints.High, srcDataPoints.Low, Acceleration, Maximum,
                out begIdx, out nbElement, dstDataPoints.Indicator);
        }

        protected override int IndicatorLookback()
        {
            // Passes the same two settings as Indicator, so the lookback matches the parameters
            // used for the calculation.
            return Core.SarLookback(Acceleration, Maximum);
        }
    }
}
