/*
 * Kinds of indicator data, from internal or single series to OHLC and OHLCV bars.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata
{
    public enum IndicatorDataType
    {
        Unknown,
        Internal,
        Single,
        Ohlc,
        Ohlcv
    }
}
