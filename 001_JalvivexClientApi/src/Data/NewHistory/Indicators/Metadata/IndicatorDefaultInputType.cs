/*
 * Default input for an indicator: one price field, volume, or whole OHLC or OHLCV bars; MACD uses
 * Close.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata
{
    public enum IndicatorDefaultInputType
    {
        Undefined,
        Open,
        High,
        Low,
        Close,
        Volume,
        Ohlc,
        Ohlcv
    }
}
