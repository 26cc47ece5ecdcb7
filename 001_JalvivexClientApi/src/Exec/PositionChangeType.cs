/*
 * Tells a general position change apart from an unrealized change.
 */
namespace Jalvivex.ClientApi.Exec
{
    public enum PositionChangeType
    {
        Changed,
        UnrealizedChanged
    }
}
