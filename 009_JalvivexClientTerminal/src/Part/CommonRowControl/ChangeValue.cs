/*
 * Sign of a change; ZeroChange is 0 and so the default.
 */
namespace Jalvivex.ClientTerminal.Part.CommonRowControl
{
    public enum ChangeValue
    {
        ZeroChange,
        NegativeChange,
        PositiveChange
    }
}
