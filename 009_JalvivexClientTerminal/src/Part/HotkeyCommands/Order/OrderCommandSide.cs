/*
 * Command sides; Current is pinned to 0 and so is the default, then Buy 1 through OppositeLevel 5.
 */
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
    public enum OrderCommandSide
    {
        [UniversalDisplayName]
        Current = 0,

        [UniversalDisplayName("BUY")]
        Buy,

        [UniversalDisplayName("SELL")]
        Sell,

        [UniversalDisplayName("SHORT")]
        Short,

        [UniversalDisplayName("Clicked level")]
        ClickedLevel,

        [UniversalDisplayName("Opposite level")]
        OppositeLevel
    }
}
