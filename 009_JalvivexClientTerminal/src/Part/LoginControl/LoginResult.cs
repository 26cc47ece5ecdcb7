/*
 * Outcome of login validation: Succeded, TwoSteps or Error, with Succeded as member 0.
 */
namespace Jalvivex.ClientTerminal.Part.LoginControl
{
    public enum LoginResult
    {
        Succeded,
        TwoSteps,
        Error
    }
}
