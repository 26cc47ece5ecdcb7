/*
 * Sign of a quantity: Negative, Zero or Positive, with implicit values 0, 1 and 2.
 */
namespace Jalvivex.ClientTerminal.Framework
{
    public enum QntyType
    {
        Negative,
        Zero,
        Positive
    }
}
