namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Multiple.FromOhlc
{
    /// <summary>
    /// Parameter keys and display labels for the Stochastic indicator. Each Key value names a
    /// setting, and its matching Text value is the label shown for it.
    /// </summary>
    public class StochIndicatorMetadata : OhlcToInternalIndicatorMetadata
    {
        public const string FastKPeriodsKey = "FastKPeriods";
        public const string FastKPeriodsText = "FastK time interval";

        public const string SlowKPeriodsKey = "SlowKPeriods";
        public const string SlowKPeriodsText = "SlowK time interval";

        public const string SlowKMaTypeKey = "SlowKMaType";
        public const string SlowKMaTypeText = "SlowK MA type";

        public const string SlowDPeriodsKey = "SlowDPeriods";
        public const string SlowDPeriodsText = "SlowD time interval";

        public const string SlowDMaTypeKey = "SlowDMaType";
        public const string SlowDMaTypeText = "SlowD MA type";
    }
}
