/*
 * Describes the Stochastic oscillator for the indicator catalog: its short and long names, two
 * transform providers for slow K and slow D, the oscillator path, and five parameters. Each
 * parameter pairs a key constant used as its name with a text constant used as its label. The
 * three period parameters accept 1 to 100000, and the two smoothing parameters take values of the
 * TA library's MAType enum.
 */
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Stoch;
using TicTacTec.TA.Library;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Multiple.FromOhlc
{
    public class StochIndicatorMetadata : OhlcToInternalIndicatorMetadata
    {
        public const string FastKPeriodsKey = "FastKPeriods";
        public const string FastKPeriodsText = "FastK time interval";

        public const string SlowKPeriodsKey = "SlowKPeriods";
        public const string SlowKPeriodsText = "SlowK time interval";

        public const string SlowKMaTypeKey = "SlowKMaType";
        public const string SlowKMaTypeText = "SlowK MA type";

        /// <summary>
        /// SlowD output goes to the slow K panel because its provider is registered with
        /// SameAsPreviousTransformer, and the slow K provider is the one that opens the separate
        /// panel.
        /// </summary>
        public const string SlowDPeriodsKey = "SlowDPeriods";
        public const string SlowDPeriodsText = "SlowD time interval";

        public const string SlowDMaTypeKey = "SlowDMaType";
        public const string SlowDMaTypeText = "SlowD MA type";

        /// <summary>
        /// Periods 5, 3 and 3 smoothed by simple averages by default; slow K and slow D share a
        /// separate panel.
        /// </summary>
        public StochIndicatorMetadata()
            : base("Stoch", "Stochastic",
                new TransformProviderList { { typeof(StochSlowKDataProvider), DestinationPanelType.SeparatePanel }, { typeof(StochSlowDDataProvider), DestinationPanelType.SameAsPreviousTransformer } },
                new[] { PathOsc }, new ParameterMetadataList { { FastKPeriodsKey, FastKPeriodsText, 1, 100000, 5 }, { SlowKPeriodsKey, SlowKPeriodsText, 1, 100000, 3 }, { SlowKMaTypeKey, SlowKMaTypeText, typeof(Core.MAType), Core.MAType.Sma },
                    { SlowDPeriodsKey, SlowDPeriodsText, 1, 100000, 3 }, { SlowDMaTypeKey, SlowDMaTypeText, typeof(Core.MAType), Core.MAType.Sma } })
        {
        }
    }
}
