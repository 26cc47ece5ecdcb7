/*
 * Lists the kinds of order a hotkey order command can ask for. Current is member 0, so it is the
 * value of any unset field of this type; the last four members carry short abbreviations as
 * display names.
 */
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
    public enum OrderCommandType
    {
        [UniversalDisplayName]
        Current,
        [UniversalDisplayName]
        Market,
        [UniversalDisplayName]
        Limit,
        [UniversalDisplayName]
        Stop,
        [UniversalDisplayName("Stop Limit")]
        StopLimit,
        [UniversalDisplayName("MOC")]
        MarketOnClose,
        [UniversalDisplayName("MOO")]
        MarketOnOpen,
        [UniversalDisplayName("LOC")]
        LimitOnClose,
        [UniversalDisplayName("LOO")]
        LimitOnOpen
    }
}
