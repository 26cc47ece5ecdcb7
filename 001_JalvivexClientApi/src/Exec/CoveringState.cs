/*
 * Marks whether covering has started or ended.
 */
namespace Jalvivex.ClientApi.Exec
{
    public enum CoveringState
    {
        Started,
        Ended
    }
}
