/*
 * Window view of the login form, which gives access to its embedded login control view.
 */
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.LoginControl;

namespace Jalvivex.ClientTerminal.Part.LoginForm
{
    public interface ILoginFormView : IWindowView
    {
        ILoginControlView GetLoginControlView();
    }
}
