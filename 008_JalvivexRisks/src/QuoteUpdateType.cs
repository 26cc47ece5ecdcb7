namespace Jalvivex.Risks
{
    /// <summary>
    /// Says which part of a level 1 quote an update touched.
    /// </summary>
    public enum QuoteUpdateType
    {
        WholeLevel1 = 0,
        BidAsk = 1, // Inner Bid or Ask price updated
        MarketPrint = 2, // Last market print price updated
    }
}
