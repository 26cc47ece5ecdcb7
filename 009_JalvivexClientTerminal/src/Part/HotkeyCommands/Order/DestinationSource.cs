/*
 * Destination choice; Current is 0 and so the default, and Fixed is 1.
 */
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
    public enum DestinationSource
    {
        [UniversalDisplayName]
        Current,

        [UniversalDisplayName]
        Fixed
    }
}
