/*
 * Sign-based highlight categories returned by the row highlight converter; Zero is 0.
 */
namespace Jalvivex.ClientTerminal.Part.CommonRowControl
{
    public enum HighlightCategory
    {
        Zero,
        Negative,
        Positive
    }
}
