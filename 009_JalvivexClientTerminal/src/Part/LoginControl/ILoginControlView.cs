/*
 * View of the login control. It holds a LoginModel, shows error text, can focus the password
 * field, and is attached to a login observer and a web forms manager.
 */
using Jalvivex.ClientTerminal.Part.WebForms;

namespace Jalvivex.ClientTerminal.Part.LoginControl
{
    public interface ILoginControlView
    {
        LoginModel Model { get; set; }
        void ShowErrors(string errorText);
        void Attach(ILoginObserver loginObserver, WebFormsManager webFormsManager);
        void Detach();
        void FocusOnPassword();
    }

}
