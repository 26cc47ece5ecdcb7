/*
 * Content kinds in the login control: numbers only, numbers and letters, or anything; OnlyNumbers
 * is the zero default.
 */
namespace Jalvivex.ClientTerminal.Part.LoginControl
{
    public enum ContentType
    {
        OnlyNumbers,
        NumbersAndLetters,
        Anything
    }
}
