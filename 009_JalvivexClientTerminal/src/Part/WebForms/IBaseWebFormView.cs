/*
 * Base contract for windows that show a web page: a settable Url and a hook called on application
 * exit.
 */
using System.Windows;
using System.Windows.Forms;
using Jalvivex.ClientTerminal.Framework.Manager.Views;

namespace Jalvivex.ClientTerminal.Part.WebForms
{
    public interface IBaseWebFormView : IWindowView, IWindowOperations, IWin32Window, IActivatableView, IHotkeySource
    {
        string Url { get; set; }
        void OnApplicationExit();
    }
}
