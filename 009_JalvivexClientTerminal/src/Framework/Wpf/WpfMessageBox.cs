/*
 * Shows modal WPF message boxes through an API shaped like the Windows Forms MessageBox. Each Show
 * overload turns the MessageBoxButtons value into a shared descriptor array, resolves the default
 * button by its position in that array and the cancel result from the button set, then builds a
 * WpfMessageBoxView and calls ShowDialog, with or without an owner. ShowEx skips that mapping and
 * takes descriptors and results directly. Undefined enum values throw
 * InvalidEnumArgumentException.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Jalvivex.ClientTerminal.Part.WpfMessageBoxForm;

namespace Jalvivex.ClientTerminal.Framework.Wpf
{
    /// <summary>
    /// Provides static methods to replace <see cref="MessageBox"/> message boxes with WPF versions.
    /// </summary>
    public static class WpfMessageBox
    {
        /// <summary>
        /// Constants so both Show overloads share one set of optional-parameter defaults; a null
        /// caption and a null message view are handed to the view as they are.
        /// </summary>
        public const string DefaultCaption = null;
        public const MessageBoxButtons DefaultButtons = MessageBoxButtons.OK;
        public const MessageBoxIcon DefaultIcon = MessageBoxIcon.None;
        public const MessageBoxDefaultButton DefaultDefaultButton = MessageBoxDefaultButton.Button1;
        public const WpfMessageBoxMessageViewBase DefaultMessageView = null;

        /// <summary>
        /// Callers choose buttons, captions and the default and cancel results themselves, and
        /// message may be any object rather than only text.
        /// </summary>
        public static DialogResult ShowEx
        (
            IWin32Window owner, 
            object message, 
            string caption,
            System.Collections.Generic.IEnumerable<WpfMessageBoxButtonDescriptor> buttonDescriptors, 
            MessageBoxIcon icon, 
            DialogResult defaultButton, 
            DialogResult cancelButton, 
            WpfMessageBoxMessageViewBase messageView
        )
        {
            return new WpfMessageBoxView(message, caption, buttonDescriptors, icon, defaultButton, cancelButton, messageView)
                .ShowDialog(owner);
        }

        public static DialogResult Show
        (
            IWin32Window owner, 
            string text,
            string caption = DefaultCaption, 
            MessageBoxButtons buttons = DefaultButtons,
            MessageBoxIcon icon = DefaultIcon, 
            MessageBoxDefaultButton defaultButton = DefaultDefaultButton, 
            WpfMessageBoxMessageViewBase messageView = DefaultMessageView
        )
        {
            // For example, YesNoCancel yields the Yes, No, Cancel array, and Button2 becomes index
            // 1, so DialogResult.No is passed as the default.
            var buttonDescriptors = GetButtonDescriptors(buttons);
            // An index past the array, such as Button3 with YesNo, throws IndexOutOfRangeException
            // before the view is built.
            return new WpfMessageBoxView(text, caption, buttonDescriptors, icon, buttonDescriptors[GetDefaultButtonIndex(defaultButton)].DialogResult, GetCancelButton(buttons), messageView)
                .ShowDialog(owner);
        }

        public static DialogResult Show
        (
            string text,
            string caption = DefaultCaption, 
            MessageBoxButtons buttons = DefaultButtons,
            MessageBoxIcon icon = DefaultIcon, 
            MessageBoxDefaultButton defaultButton = DefaultDefaultButton, 
            WpfMessageBoxMessageViewBase messageView = DefaultMessageView
        )
        {
            var buttonDescriptors = GetButtonDescriptors(buttons);
            // Identical to the overload above except that ShowDialog is called without an owner
            // window.
            return new WpfMessageBoxView(text, caption, buttonDescriptors, icon, buttonDescriptors[GetDefaultButtonIndex(defaultButton)].DialogResult, GetCancelButton(buttons), messageView)
                .ShowDialog();
        }

        /// <summary>
        /// Returns the shared static arrays themselves, so every box with the same button set
        /// receives the same instance; changing an element would affect all later boxes.
        /// </summary>
        private static WpfMessageBoxButtonDescriptor[] GetButtonDescriptors(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OK: return WpfMessageBoxButtonDescriptors.OK;
                case MessageBoxButtons.OKCancel: return WpfMessageBoxButtonDescriptors.OKCancel;
                case MessageBoxButtons.AbortRetryIgnore: return WpfMessageBoxButtonDescriptors.AbortRetryIgnore;
                case MessageBoxButtons.YesNoCancel: return WpfMessageBoxButtonDescriptors.YesNoCancel;
                case MessageBoxButtons.YesNo: return WpfMessageBoxButtonDescriptors.YesNo;
                case MessageBoxButtons.RetryCancel: return WpfMessageBoxButtonDescriptors.RetryCancel;

                // Combined or out-of-range values reach here and throw before any window exists.
                default: throw new InvalidEnumArgumentException(nameof(buttons), (int) buttons, typeof (MessageBoxButtons));
            }
        }

        /// <summary>
        /// Converts Button1 to Button3 into zero-based positions in the descriptor array.
        /// </summary>
        private static int GetDefaultButtonIndex(MessageBoxDefaultButton defaultButton)
        {
            switch (defaultButton)
            {
                case MessageBoxDefaultButton.Button1: return 0;
                case MessageBoxDefaultButton.Button2: return 1;
                case MessageBoxDefaultButton.Button3: return 2;

                default: throw new InvalidEnumArgumentException(nameof(defaultButton), (int) defaultButton, typeof (MessageBoxDefaultButton));
            }
        }

        /// <summary>
        /// Returns the caption (window title) for a MessageBox with given icon set. Used if the caption is missing.
        /// </summary>
        public static string GetGenericDialogCaption(MessageBoxIcon icon)
        {
            // MessageBoxIcon aliases share values, so Error and Stop take the Hand case, Warning
            // takes Exclamation and Information takes Asterisk.
            switch (icon)
            {
                case MessageBoxIcon.None: return Strings.T("Message");
                case MessageBoxIcon.Hand: return Strings.T("Error");
                case MessageBoxIcon.Question: return Strings.T("Confirmation");
                case MessageBoxIcon.Exclamation: return Strings.T("Warning");
                case MessageBoxIcon.Asterisk: return Strings.T("Notification");

                default: throw new InvalidEnumArgumentException(nameof(icon), (int)icon, typeof(MessageBoxIcon));
            }
        }

        /// <summary>
        /// Gets the standardized caption for a button with a given <see cref="DialogResult"/> value. Used if the caption is missing.
        /// </summary>
        public static string GetGenericButtonCaption(DialogResult dialogResult)
        {
            switch (dialogResult)
            {
                // None has no caption, so a descriptor for None built without an explicit caption
                // ends up with a null Caption.
                case DialogResult.None: return null;
                case DialogResult.OK: return Strings.T("OK");
                case DialogResult.Cancel: return Strings.T("Cancel");
                case DialogResult.Abort: return Strings.T("Abort");
                case DialogResult.Retry: return Strings.T("Retry");
                case DialogResult.Ignore: return Strings.T("Ignore");
                case DialogResult.Yes: return Strings.T("Yes");
                case DialogResult.No: return Strings.T("No");

                default: throw new InvalidEnumArgumentException(nameof(dialogResult), (int)dialogResult, typeof(DialogResult));
            }
        }

        /// <summary>
        /// Gets the <see cref="DialogResult"/> according to which the Cancel button should return.
        /// </summary>
        public static DialogResult GetCancelButton(MessageBoxButtons buttons)
        {
            // OK maps to its only button, YesNo to No, any set containing Cancel to Cancel, and
            // AbortRetryIgnore to Ignore.
            switch (buttons)
            {
                case MessageBoxButtons.OK: return DialogResult.OK;
                case MessageBoxButtons.YesNo: return DialogResult.No;

                case MessageBoxButtons.OKCancel:
                case MessageBoxButtons.RetryCancel:
                case MessageBoxButtons.YesNoCancel:
                    return DialogResult.Cancel;

                case MessageBoxButtons.AbortRetryIgnore: return DialogResult.Ignore;

                default: throw new InvalidEnumArgumentException(nameof(buttons), (int) buttons, typeof (MessageBoxButtons));
            }
        }
    }
}
