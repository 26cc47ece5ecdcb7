using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.BidAskControl
{
    /// <summary>
    /// Settings for the bid/ask control.
    /// </summary>
    public interface IBidAskControlSettings
    {
        /// <summary>
        /// Should control display lot prices?
        /// </summary>
        bool ShowLotPrices { get; set; }
    }
}
