/*
 * A web form window that also raises UserRegistered with UserRegisteredEventArgs, on top of the
 * base web form's Url and exit hook.
 */
using System;
using System.Windows.Forms;
using Jalvivex.ClientTerminal.Framework.Manager.Views;

namespace Jalvivex.ClientTerminal.Part.WebForms.RegistrationForm
{
    public interface IRegistrationFormView : IBaseWebFormView, IWindowView, IWindowOperations, IWin32Window, IActivatableView, IHotkeySource
    {
        event EventHandler<UserRegisteredEventArgs> UserRegistered;
    }
}
