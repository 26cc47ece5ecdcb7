namespace Jalvivex.ClientTerminal.Framework.Wpf.Services {
    /// <summary>
    /// Type of BidAsk value update.
    /// </summary>
    public enum BidAskUpdateType {
        /// <summary>
        /// Updated Bid part because it differs from last Bid value.
        /// </summary>
        Bid = 1,

        /// <summary>
        /// Updated Ask part because it differs from last Ask value.
        /// </summary>
        Ask = 2
    }
}
