/*
 * Event bound to a key combination, held as WinForms Keys flags.
 */
using System.Windows.Forms;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Events
{
    public interface IHotkeyEvent : IEvent
    {
        Keys Keys { get; set; }
    }
}
