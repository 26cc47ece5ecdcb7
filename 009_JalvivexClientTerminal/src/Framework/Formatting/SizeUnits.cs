/*
 * Quantity units, Shares or Lots, each tagged with UniversalDisplayName for display.
 */
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Framework.Formatting
{
    public enum SizeUnits
    {
        [UniversalDisplayName]
        Shares,

        [UniversalDisplayName]
        Lots
    }
}
