/*
 * Holds the TimePeriods string, which is used as an indicator parameter key.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc
{
    public static class IndicatorDataProvider
    {
        public const string TimePeriodsKey = "TimePeriods";
    }
}
