/*
 * Managed single-window login presenter. It can show itself modally with a bool result, validate a
 * password and override the server.
 */
using Jalvivex.ClientTerminal.Framework.Manager;

namespace Jalvivex.ClientTerminal.Part.LoginControl
{
    public interface ILoginController : IManagedPresenter, IWindowPresenter, ISingleWindow
    {
        bool ShowModal();
        LoginResult ValidateData(string password, bool needAuth);
        void SetServerOverride(string server);
    }
}
