/*
 * Chart order types Sell, Buy and Cover, with the default values 0, 1 and 2.
 */
namespace Jalvivex.ClientTerminal.Part.ChartOrderEntryControl
{
    public enum ChartOrderType
    {
        Sell,
        Buy,
        Cover
    }
}
