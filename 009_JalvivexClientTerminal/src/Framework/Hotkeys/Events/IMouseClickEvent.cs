/*
 * Mouse click event: which WinForms mouse buttons, which WPF modifier keys, and whether it was a
 * double click.
 */
using System.Windows.Forms;
using System.Windows.Input;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Events
{
    public interface IMouseClickEvent : IEvent
    {
        MouseButtons Buttons { get; set; }
        ModifierKeys ModifierKeys { get; set; }
        bool DoubleClick { get; set; }
    }
}
