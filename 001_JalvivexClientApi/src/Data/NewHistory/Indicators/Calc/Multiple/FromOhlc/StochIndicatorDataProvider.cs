/*
 * Computes the slow stochastic oscillator from bar high, low and close through TA-Lib's Core.Stoch
 * and writes the SlowK and SlowD lines. Its five parameters come from the Settings dictionary
 * under the public key constants. Indicator and IndicatorLookback read the same settings, so a
 * changed setting changes the output and the warm-up count together.
 */
using System;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.Builders;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.Extractors;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.InPoints;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.OutPoints;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Multiple.FromOhlc;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Points;
using Jalvivex.ClientApi.Data.NewHistory.Ohlc;
using Jalvivex.Common.Data.Generic;
using TicTacTec.TA.Library;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Multiple.FromOhlc
{
    [IndicatorMetadata(typeof(StochIndicatorMetadata))]
    public class StochIndicatorDataProvider
        : IndicatorDataProvider<DateTime, StochIndicatorDataPoint, OhlcDataPoint, HlcIndicatorInPoints, StochIndicatorOutPoints>
    {
        public const string FastKPeriodsKey = "FastKPeriods";
        public const string SlowKPeriodsKey = "SlowKPeriods";
        public const string SlowKMaTypeKey = "SlowKMaType";
        public const string SlowDPeriodsKey = "SlowDPeriods";
        public const string SlowDMaTypeKey = "SlowDMaType";

        public StochIndicatorDataProvider(IndicatorDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(HlcIndicatorExtractor.Instance, StochIndicatorBuilder.Instance, settings, historyDataManager)
        {
        }

        /// <summary>
        /// Each property unboxes Settings on every read and caches nothing, so the stored object
        /// must be exactly the cast type, an int for periods and Core.MAType for average types, or
        /// the cast throws InvalidCastException.
        /// </summary>
        protected int FastKPeriods
        {
            get { return (int)Settings[FastKPeriodsKey]; }
        }

        protected int SlowKPeriods
        {
            get { return (int)Settings[SlowKPeriodsKey]; }
        }

        protected Core.MAType SlowKMaType
        {
            get { return (Core.MAType)Settings[SlowKMaTypeKey]; }
        }

        protected int SlowDPeriods
        {
            get { return (int)Settings[SlowDPeriodsKey]; }
        }

        protected Core.MAType SlowDMaType
        {
            get { return (Core.MAType)Settings[SlowDMaTypeKey]; }
        }

        /// <summary>
        /// TA-Lib fills SlowK and SlowD from index 0, sets begIdx to the first input bar that has
        /// output, and sets nbElement to how many values were written.
        /// </summary>
        protected override Core.RetCode Indicator(int startIdx, int endIdx, HlcIndicatorInPoints srcDataPoints, out int begIdx, out int nbElement, StochIndicatorOutPoints dstDataPoints)
        {
            return Core.Stoch(startIdx, endIdx, srcDataPoints.High, srcDataPoints.Low, srcDataPoints.Close,
                FastKPeriods, SlowKPeriods, SlowKMaType, SlowDPeriods, SlowDMaType, out begIdx, out nbElement,
                dstDataPoints.SlowK, dstDataPoints.SlowD);
        }

        /// <summary>
        /// Number of leading input bars consumed before the first output; it depends on all five
        /// settings, including the two average types.
        /// </summary>
        protected override int IndicatorLookback()
        {
            return Core.StochLookback(FastKPeriods, SlowKPeriods, SlowKMaType, SlowDPeriods, SlowDMaType);
        }
    }
}
