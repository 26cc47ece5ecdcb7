/*
 * Direction of a change; Unknown comes first, so it is the default value.
 */
namespace Jalvivex.ClientTerminal.Part.BidAskControl
{
    public enum ChangeValueCategory
    {
        Unknown,
        Increasing,
        Decreasing
    }
}
