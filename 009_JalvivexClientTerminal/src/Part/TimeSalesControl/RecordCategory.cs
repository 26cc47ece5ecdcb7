/*
 * Category of a time and sales row. Default is 0 and the rest count up by one, so
 * PrintNewHighInSpread is 18.
 */
namespace Jalvivex.ClientTerminal.Part.TimeSalesControl {
  public enum RecordCategory {
    Default = 0,
    FlatBidAskRow,
    IncreasingBidRow,
    DecreasingBidRow,
    IncreasingAskRow,
    DecreasingAskRow,
    PrintAtBestAsk,
    PrintAtBestBid,
    PrintInSpread,
    PrintAboveBestAsk,
    PrintBelowBestBid,
    /// <summary>
    /// The five print positions repeat for new low (11 to 15) and new high (16 to 20). Inserting a
    /// member renumbers every member after it.
    /// </summary>
    PrintNewLowAtBestAsk,
    PrintNewLowAtBestBid,
    PrintNewLowInSpread,
    PrintNewLowAboveBestAsk,
    PrintNewLowBelowBestBid,
    PrintNewHighAtBestAsk,
    PrintNewHighAtBestBid,
    PrintNewHighInSpread,
    PrintNewHighAboveBestAsk,
    PrintNewHighBelowBestBid
  }
}
