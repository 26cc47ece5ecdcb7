/*
 * Lists where a hotkey order command takes its price from. Current is member 0 and so is the
 * default value.
 */
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
    public enum PriceSource
    {
        [UniversalDisplayName]
        Current,
        [UniversalDisplayName("Best bid")]
        BestBid,
        [UniversalDisplayName("Best ask")]
        BestAsk,
        [UniversalDisplayName("Clicked level")]
        ClickedLevel
    }
}
