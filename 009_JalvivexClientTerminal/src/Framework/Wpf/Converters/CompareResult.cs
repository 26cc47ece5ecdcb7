/*
 * Three-way result of comparing two values in converters.
 */
namespace Jalvivex.ClientTerminal.Framework.Wpf.Converters {
    public enum CompareResult {
        LessThan,
        Equal,
        GreaterThan
    }
}
