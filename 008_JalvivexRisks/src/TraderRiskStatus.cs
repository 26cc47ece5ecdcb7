/*
 * Trader risk statuses, each labelled for display through UniversalDisplayName.
 */
using Jalvivex.Common.Utils;

namespace Jalvivex.Risks
{
    public enum TraderRiskStatus
    {
        [UniversalDisplayName("Within risk limits")]
        WithinRiskLimits = 0,
        [UniversalDisplayName("Close-only")]
        CloseOnly = 1,
        [UniversalDisplayName("Out of limits")]
        OutOfLimits = 2
    }
}
