/*
 * Classifies a bar as up, down or doji.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Ohlcv
{
    public enum BarType
    {
        Up,
        Down,
        Doji
    }
}
