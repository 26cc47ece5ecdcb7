/*
 * Lists the units an order quantity is counted in; Lots is the zero default.
 */
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
    public enum QuantityUnit
    {
        [UniversalDisplayName]
        Lots,
        [UniversalDisplayName]
        Shares
    }
}
