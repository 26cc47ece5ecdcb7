/*
 * Handler for a pressed key combination; it gets the WinForms key data and returns a bool.
 */
using System.Windows.Forms;

namespace Jalvivex.ClientTerminal.Framework.Manager.Views
{
    public delegate bool HotkeyPressedEventHandler(Keys keyData);
}
