/*
 * Two-way direction category; Increasing is 0 and so the default.
 */
namespace Jalvivex.ClientTerminal.Part.CommonRowControl.Model
{
    public enum IncreaseDecreaseCategory
    {
            Increasing, Decreasing
    }
}
