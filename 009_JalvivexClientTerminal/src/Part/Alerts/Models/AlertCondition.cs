/*
 * Comparison operators for alerts, each shown by its symbol; None is zero and has no display name.
 */
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.Alerts.Models {
    public enum AlertCondition {
        None = 0,

        [UniversalDisplayName(">")]
        More = 1,

        [UniversalDisplayName("<")]
        Less = 2,

        [UniversalDisplayName('≥')]
        MoreOrEquals = 3,

        [UniversalDisplayName('≤')]
        LessOrEquals = 4,
    }
}
