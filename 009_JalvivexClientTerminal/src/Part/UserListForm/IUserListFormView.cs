/*
 * Defines what the user list window must offer beyond a generic window: taking its settings,
 * detaching, and handing out the view of its embedded user list control.
 */
using System.Windows.Forms;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.UserListControl;

namespace Jalvivex.ClientTerminal.Part.UserListForm
{
    public interface IUserListFormView : IWindowView, IWindowOperations, IWin32Window, IActivatableView, IHotkeySource
    {
        void Detach();
        void ApplySettings(UserListFormSettings settings);

        IUserListControlView GetUserListControl();
    }
}
