/*
 * Classifies a bid/ask change as flat or as a rise or fall on the bid or ask side.
 */
namespace Jalvivex.ClientApi.Data
{
    public enum BidAskDirection
    {
        FlatBidAsk = 0,
        IncreasingBid = 1,
        DecreasingBid = 2,
        IncreasingAsk = 3,
        DecreasingAsk = 4
    }
}
