namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Multiple.FromSingle
{
    /// <summary>
    /// Parameter keys and labels for MACD; the keys must stay identical to those in
    /// MacdIndicatorDataProvider.
    /// </summary>
    public class MacdIndicatorMetadata : SingleToInternalIndicatorMetadata
    {
        public const string FastPeriodsKey = "FastPeriods";
        public const string FastPeriodsText = "Fast time interval";

        public const string SlowPeriodsKey = "SlowPeriods";
        public const string SlowPeriodsText = "Slow time interval";

        public const string SignalPeriodsKey = "SignalPeriods";
        public const string SignalPeriodsText = "Signal time interval";
    }
}
