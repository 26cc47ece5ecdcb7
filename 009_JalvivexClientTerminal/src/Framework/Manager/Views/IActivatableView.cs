/*
 * A view that can be activated, optionally stealing focus, or shown as a modal dialog, optionally
 * over a parent window.
 */
using System.Windows.Forms;

namespace Jalvivex.ClientTerminal.Framework.Manager.Views
{
    public interface IActivatableView
    {
        void ActivateView();
        void ActivateView(bool stealFocus);
        DialogResult ShowDialog();
        DialogResult ShowDialog(IWin32Window parent);
    }
}
