/*
 * Outcome of reading settings from a stream; Success has the value 4, so a default value reads as
 * DeserializationException.
 */
namespace Jalvivex.ClientTerminal.Framework.Settings {
    public enum StreamReadResult {
        DeserializationException,
        NullAfterDeserialization,
        NullSettings,
        MigrationException,
        Success,
    }
}
