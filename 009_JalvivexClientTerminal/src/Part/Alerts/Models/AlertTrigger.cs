using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.Alerts.Models {
    /// <summary>
    /// The price field an alert compares with its level.
    /// </summary>
    public enum AlertTrigger {
        None = 0,

        [UniversalDisplayName("Last Price")]
        LastPrice = 1,

        [UniversalDisplayName("Bid")]
        Bid = 2,

        [UniversalDisplayName("Ask")]
        Ask = 3
    }

    public enum AlertCategory {

        /// <summary>
        /// Invalid category.
        /// </summary>
        None = 0,

        /// <summary>
        /// Category corresonding to no hard control.
        /// </summary>
        Blue = 1,

        /// <summary>
        /// Category corresonding to hard control.
        /// </summary>
        Red = 2
    }
}
