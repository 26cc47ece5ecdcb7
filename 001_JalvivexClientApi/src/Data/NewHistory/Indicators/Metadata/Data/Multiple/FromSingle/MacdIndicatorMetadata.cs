/*
 * Describes MACD for the indicator catalog, built from a single input series that defaults to
 * Close. Three generic transform providers produce the MACD, signal and histogram lines, each in a
 * separate panel. Fast and slow periods accept 2 to 100000; their keys match
 * MacdIndicatorDataProvider.
 */
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Macd;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Multiple.FromSingle
{
    public class MacdIndicatorMetadata : SingleToInternalIndicatorMetadata
    {
        public const string FastPeriodsKey = "FastPeriods";
        public const string FastPeriodsText = "Fast time interval";

        public const string SlowPeriodsKey = "SlowPeriods";
        public const string SlowPeriodsText = "Slow time interval";

        /// <summary>
        /// The signal period alone may be as low as 1, while fast and slow periods need at least 2.
        /// </summary>
        public const string SignalPeriodsKey = "SignalPeriods";
        public const string SignalPeriodsText = "Signal time interval";

        /// <summary>
        /// Periods 12, 26 and 9 by default; the result is split into the MACD, signal and histogram
        /// lines, each in its own panel.
        /// </summary>
        public MacdIndicatorMetadata()
            : base("MACD", "Moving Average Convergence/Divergence",
                new TransformProviderList { { typeof(MacdIndDataProvider<>), DestinationPanelType.SeparatePanel }, { typeof(MacdSignalDataProvider<>), DestinationPanelType.SeparatePanel }, { typeof(MacdHistogramDataProvider<>), DestinationPanelType.SeparatePanel } },
                new[] { PathOsc }, new ParameterMetadataList { { FastPeriodsKey, FastPeriodsText, 2, 100000, 12 }, { SlowPeriodsKey, SlowPeriodsText, 2, 100000, 26 }, { SignalPeriodsKey, SignalPeriodsText, 1, 100000, 9 } },
                IndicatorDefaultInputType.Close)
        {
        }
    }
}
