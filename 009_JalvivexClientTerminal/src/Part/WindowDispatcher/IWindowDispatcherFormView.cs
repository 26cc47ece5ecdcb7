/*
 * View contract for the window dispatcher form: generic window behaviour plus applying its
 * settings and a hook for when the view is destroyed.
 */
using System.Windows;
using System.Windows.Forms;
using Jalvivex.ClientTerminal.Framework.Manager.Views;

namespace Jalvivex.ClientTerminal.Part.WindowDispatcher
{
    public interface IWindowDispatcherFormView : IWindowView, IWindowOperations, IWin32Window, IActivatableView, IHotkeySource
    {
        void ApplySettings(WindowDispatcherFormSettings settings);
        void HandleViewDestroyed();
    }
}
