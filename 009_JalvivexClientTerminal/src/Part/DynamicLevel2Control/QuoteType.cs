namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
    /// <summary>
    /// Kind of a ladder row; Unknown is the default value.
    /// </summary>
    public enum QuoteType
    {
        Unknown,

        // Free area
        Free,
        // Spread:
        Spread,
        // Other qutoes:
        Ask,
        Bid,
        BestAsk,
        BestBid,
    }
}
