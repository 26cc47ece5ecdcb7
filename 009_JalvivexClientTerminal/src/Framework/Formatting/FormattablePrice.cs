/*
 * Pairs a nullable price with the .NET numeric format string used to display it.
 */
#region

#endregion

namespace Jalvivex.ClientTerminal.Framework.Formatting {
    public struct FormattablePrice {
        public double? Price { get; set; }
        public string Format { get; set; }
    }
}
