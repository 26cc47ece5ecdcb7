/*
 * BothChanged's value 3 is the bitwise OR of BidAskChanged and MarketPrintChanged.
 */
namespace Jalvivex.Risks
{
    public enum PricesChangeType
    {
        NothingChanged = 0,
        BidAskChanged = 1,
        MarketPrintChanged = 2,
        BothChanged = 3,
    }
}
