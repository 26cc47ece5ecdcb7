/*
 * Ways to handle a persist id change: copy, move, change or none.
 */
namespace Jalvivex.ClientTerminal.Framework.Settings {
    public enum PersistIdChangeResponse {
        Copy,
        Move,
        Change,
        None,
    }
}
