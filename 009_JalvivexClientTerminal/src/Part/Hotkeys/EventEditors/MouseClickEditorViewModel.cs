/*
 * Presents a mutable MouseClickEvent to a view as separate bindable properties: three modifier
 * flags, a button value and a double-click flag. Each wrapper reads and writes straight through to
 * the held event object, so no copies are kept. Each wrapper setter raises a change notice for
 * MouseClickEvent, and replacing the event re-announces every wrapper. A cast-based converter maps
 * the project's button enum to the Windows Forms one and back.
 */
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using System.Windows.Input;
using MouseButtons = System.Windows.Forms.MouseButtons;

namespace Jalvivex.ClientTerminal.Part.Hotkeys.EventEditors {
    public static class MyMouseButtonsConverter {
        public static MouseButtons ToMouseButtons(this MyMouseButtons buttons) {
            // A plain cast keeps the numeric value, so it maps correctly only while both enums
            // share the same underlying values.
            return (MouseButtons)buttons;
        }
        public static MyMouseButtons ToMyMouseButtons(this MouseButtons buttons) {
            return (MyMouseButtons)buttons;
        }
    }

    [Castle.Core.Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class MouseClickEditorViewModel : AutoNotifyBaseClass {

        private MouseClickEvent mouseClickEvent;
        public virtual MouseClickEvent MouseClickEvent {
            get { return mouseClickEvent; }
            set {
                mouseClickEvent = value;
                // Every wrapper getter reads through the new object, so each name is re-announced;
                // the event must be non-null before bindings read them.
                RaisePropertyChanged("HasShift");
                RaisePropertyChanged("HasControl");
                RaisePropertyChanged("HasAlt");
                RaisePropertyChanged("MouseButtons");
                RaisePropertyChanged("DoubleClick");
            }
        }
        private bool HasModifier(ModifierKeys modifier) {
            // True only when all bits of modifier are set, e.g. (Shift|Control) & Shift equals
            // Shift, giving true.
            return (mouseClickEvent.ModifierKeys & modifier) == modifier;
        }

        private void SetModifier(ModifierKeys modifier, bool pressed) {
            if (pressed)
                mouseClickEvent.ModifierKeys |= modifier;
            else
                mouseClickEvent.ModifierKeys &= ~modifier;
            // The event is changed in place, so its own name is raised to tell observers of
            // MouseClickEvent that its contents changed.
            RaisePropertyChanged("MouseClickEvent");
        }
        public virtual bool HasShift {
            get { return HasModifier(ModifierKeys.Shift); }
            set { SetModifier(ModifierKeys.Shift, value); }
        }
        public virtual bool HasControl {
            get { return HasModifier(ModifierKeys.Control); }
            set { SetModifier(ModifierKeys.Control, value); }
        }
        public virtual bool HasAlt {
            get { return HasModifier(ModifierKeys.Alt); }
            set { SetModifier(ModifierKeys.Alt, value); }
        }
        public virtual MyMouseButtons MouseButtons {
            get { return mouseClickEvent.Buttons.ToMyMouseButtons(); }
            set {
                mouseClickEvent.Buttons = value.ToMouseButtons();
                RaisePropertyChanged("MouseClickEvent");
            }
        }
        public virtual bool DoubleClick {
            get { return mouseClickEvent.DoubleClick; }
            set {
                mouseClickEvent.DoubleClick = value;
                RaisePropertyChanged("MouseClickEvent");
            }
        }
    }
}
