/*
 * Converts a WPF key event into a Windows Forms Keys value: the key's virtual-key code combined
 * with the Shift, Control and Alt flags. Other modifiers, such as the Windows key, are not carried
 * over.
 */
#region

using System.Windows.Forms;
using System.Windows.Input;
using KeyboardModifiers = System.Windows.Input.ModifierKeys;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

#endregion

namespace Jalvivex.ClientTerminal.Framework.Wpf {
    public static class KeyUtil {
        public static Keys GetWinForms(KeyEventArgs e) {
            // With Alt held, WPF reports Key.System and puts the real key in SystemKey.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            return GetWinForms(e, key);
        }

        public static Keys GetWinForms(KeyEventArgs e, Key keyOverride) {
            // The cast works because the Keys values equal Win32 virtual-key codes.
            Keys keys = (Keys) KeyInterop.VirtualKeyFromKey(keyOverride);
            if ((e.KeyboardDevice.Modifiers & KeyboardModifiers.Shift) != 0) {
                keys |= Keys.Shift;
            }
            if ((e.KeyboardDevice.Modifiers & KeyboardModifiers.Control) != 0) {
                keys |= Keys.Control;
            }
            if ((e.KeyboardDevice.Modifiers & KeyboardModifiers.Alt) != 0) {
                keys |= Keys.Alt;
            }
            return keys;
        }
    }
}
