/*
 * A read-only text box that captures a key press as a Windows Forms Keys value with modifier
 * flags. It stores the result as a new HotkeyEvent in the two-way Hotkey property. The property
 * callback then shows the event's UserFriendlyName as the text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Keys = System.Windows.Forms.Keys;

namespace Jalvivex.ClientTerminal.Part.Hotkeys.EventEditors
{
    /// <summary>
    /// Edits a HotkeyEvent: the key pressed in the box, with Shift, Ctrl and Alt held, becomes the
    /// hotkey; modifier keys alone change nothing.
    /// </summary>
    public class HotkeyPressEditor : TextBox
    {
        public static readonly DependencyProperty HotkeyProperty = DependencyProperty.Register(
            "Hotkey", typeof(HotkeyEvent), typeof(HotkeyPressEditor),
            new FrameworkPropertyMetadata(default(HotkeyEvent), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((HotkeyPressEditor)d).Text = ((HotkeyEvent)e.NewValue).UserFriendlyName));

        public HotkeyPressEditor()
        {
            // Read-only keeps typed characters out of the text; key presses are still taken in
            // OnPreviewKeyDown.
            IsReadOnly = true;
        }

        public HotkeyEvent Hotkey
        {
            get { return (HotkeyEvent)GetValue(HotkeyProperty); }
            set { SetValue(HotkeyProperty, value); }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Every key is marked handled, Tab included, so none reaches the text box or moves
            // focus.
            e.Handled = true;
            // With Alt held, WPF reports Key.System and puts the real key in SystemKey; for Alt+F
            // the key taken is F.
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (key == Key.LeftShift || key == Key.RightShift || key == Key.LeftCtrl || key == Key.RightCtrl ||
                key == Key.LeftAlt || key == Key.RightAlt || key == Key.LWin || key == Key.RWin)
                return;

            // The WPF key becomes a virtual-key code, then held modifiers are OR-ed in;
            // Ctrl+Shift+A gives Keys.A | Keys.Shift | Keys.Control. The Windows keys are never
            // recorded.
            var keys = (Keys)KeyInterop.VirtualKeyFromKey(key);
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0) keys |= Keys.Shift;
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0) keys |= Keys.Control;
            if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0) keys |= Keys.Alt;
            Hotkey = new HotkeyEvent(keys);
        }
    }
}
