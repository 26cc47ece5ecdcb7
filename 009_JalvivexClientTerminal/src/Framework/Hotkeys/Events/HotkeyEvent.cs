/*
 * Hotkey event value that wraps a Windows Forms Keys combination, marked for the press editor, and
 * renders it as readable text from its key code and modifier flags.
 */
using Jalvivex.ClientTerminal.Part.Hotkeys.EventEditors;
using Jalvivex.Common.Utils;
using System.Windows.Forms;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Events
{
    [UniversalDisplayName("Hotkey")]
    [EventEditorInterface(typeof(HotkeyPressEditor), "Hotkey")]
    public struct HotkeyEvent : IHotkeyEvent
    {
        public HotkeyEvent(Keys keys)
        {
            this.keys = keys;
        }

        private Keys keys;

        public Keys Keys
        {
            get
            {
                return this.keys;
            }
            set
            {
                this.keys = value;
            }
        }

        public string UserFriendlyName
        {
            get
            {
                // Masking drops the modifier bits, and D0 to D9 then lose their leading D, so D5
                // reads "5".
                Keys keyCode = this.keys & Keys.KeyCode;
                string text = keyCode.ToString();
                if (keyCode >= Keys.D0 && keyCode <= Keys.D9)
                {
                    text = text.Substring(1);
                }
                // Each modifier is prepended, so Alt ends up innermost and Shift outermost:
                // Ctrl+Shift+D5 gives "Shift+Ctrl+5".
                if ((this.keys & Keys.Alt) != Keys.None)
                {
                    text = "Alt+" + text;
                }
                if ((this.keys & Keys.Control) != Keys.None)
                {
                    text = "Ctrl+" + text;
                }
                if ((this.keys & Keys.Shift) != Keys.None)
                {
                    text = "Shift+" + text;
                }
                // A combination with no key and no modifiers renders as an empty string.
                if (text == Keys.None.ToString())
                {
                    return string.Empty;
                }
                return text;
            }
        }
    }
}
