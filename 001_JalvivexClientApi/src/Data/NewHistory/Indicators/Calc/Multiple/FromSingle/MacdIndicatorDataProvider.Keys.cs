/*
 * Holds the MACD parameter keys for fast, slow and signal periods; their strings match the keys in
 * MacdIndicatorMetadata.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Multiple.FromSingle
{
    public static class MacdIndicatorDataProvider
    {
        public const string FastPeriodsKey = "FastPeriods";
        public const string SlowPeriodsKey = "SlowPeriods";
        public const string SignalPeriodsKey = "SignalPeriods";
    }
}
