/*
 * Callback the login view is attached to for validating a password, with the same signature as
 * ILoginController.ValidateData.
 */
namespace Jalvivex.ClientTerminal.Part.LoginControl
{
    public interface ILoginObserver
    {
        LoginResult ValidateData(string password, bool needAuth);
    }
}
