namespace Jalvivex.Common.Utils
{
    /// <summary>
    /// Market names used by the back office; MarketsUtils maps them to and from TradingMarkets.
    /// </summary>
    public enum BackofficeMarket
    {
        US_EQUITIES,
        UTEX,
        UTEXUSDT_REAL,
        US_EQUITIES_USDT,
        USMID,
        US_VIRTUAL,
        US_EQUITIES_DEMO,
        UTEX_DEMO,
        UTEXUSDT_DEMO,
        US_VIRTUAL_DEMO,
        US_EQUITIES_USDT_DEMO,
        USMIDDemo
    }
}
