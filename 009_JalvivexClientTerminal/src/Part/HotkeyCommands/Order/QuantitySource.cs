/*
 * Lists where a hotkey order command takes its quantity from, with Current as the zero default.
 */
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
    public enum QuantitySource
    {
        [UniversalDisplayName]
        Current,
        [UniversalDisplayName]
        Default,
        [UniversalDisplayName("Fixed quantity")]
        FixedQuantity
    }
}
