/*
 * View contract for the new high / new low window. It merges the shared window, activation and
 * hotkey interfaces, without the settings-form interface, and adds accessors for its control and
 * linker control, settings application from a concrete settings type, and observer attachment.
 */
using Jalvivex.ClientTerminal.CustomControl.LinkerControl;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.NewHighNewLowControl;
using System.Windows.Forms;

namespace Jalvivex.ClientTerminal.Part.NewHighNewLowForm
{
    public interface INewHighNewLowFormView : IWindowView,
    IWindowOperations,
    IWin32Window,
    IActivatableView,
    IHotkeySource
    {
        INewHighNewLowControlView GetNewHighNewLowControl();
        ILinkerControlView GetLinkerControlView();
        void ApplySettings(NewHighNewLowFormSettings settings);
        void Attach(INewHighNewLowFormObserver observer);
    }
}
