/*
 * Holds the Multiplier parameter key for the standard deviation indicator.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Single.FromSingle
{
    public static class StdDevIndicatorDataProvider
    {
        public const string MultiplierKey = "Multiplier";
    }
}
