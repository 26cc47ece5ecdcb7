/*
 * Computes MACD through TA-Lib's Core.Macd over a single series that is itself another indicator's
 * output, keyed by the generic x value TX. It produces the MACD line, its signal line and the
 * histogram. The three period counts are read from Settings under literal keys, and Indicator and
 * IndicatorLookback use the same ones.
 */
using System;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.Builders;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.Extractors;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.InPoints;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.OutPoints;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Multiple.FromSingle;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Points;
using Jalvivex.Common.Data.Generic;
using TicTacTec.TA.Library;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Multiple.FromSingle
{
    [IndicatorMetadata(typeof(MacdIndicatorMetadata))]
    public class MacdIndicatorDataProvider<TX> :
        IndicatorDataProvider<TX, MacdIndicatorDataPoint<TX>, SingleIndicatorDataPoint<TX>, SingleIndicatorInPoints, MacdIndicatorOutPoints>
        where TX : IComparable
    {
        public MacdIndicatorDataProvider(IndicatorDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(SingleIndicatorExtractor<TX>.Instance, MacdIndicatorBuilder<TX>.Instance, settings, historyDataManager)
        {
        }

        /// <summary>
        /// Settings values are unboxed on each read, so each must be stored as an int or the cast
        /// throws InvalidCastException.
        /// </summary>
        protected int FastPeriods
        {
            get { return (int)Settings["FastPeriods"]; }
        }

        protected int SlowPeriods
        {
            get { return (int)Settings["SlowPeriods"]; }
        }

        protected int SignalPeriods
        {
            get { return (int)Settings["SignalPeriods"]; }
        }

        protected override Core.RetCode Indicator(int startIdx, int endIdx, SingleIndicatorInPoints srcDataPoints, out int begIdx, out int nbElement, MacdIndicatorOutPoints dstDataPoints)
        {
            // The MACD line goes to Indicator, the signal line to Signal and their difference to
            // Hist; begIdx and nbElement report the first input bar with output and the count
            // written.
            return Core.Macd(startIdx, endIdx, srcDataPoints.Indicator,
                FastPeriods, SlowPeriods, SignalPeriods,
                out begIdx, out nbElement,
                dstDataPoints.Indicator, dstDataPoints.Signal, dstDataPoints.Hist);
        }

        protected override int IndicatorLookback()
        {
            return Core.MacdLookback(FastPeriods, SlowPeriods, SignalPeriods);
        }
    }
}
