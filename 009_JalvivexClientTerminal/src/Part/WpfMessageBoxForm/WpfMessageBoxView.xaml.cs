/*
 * Implements a WinForms-style message box as a WPF window. The result field is shared by three
 * paths. SelectResult sets it only after DialogResultChanging was not vetoed. OnClosing uses a
 * null result to recognise a close that no button caused. ShowDialog returns the result, or the
 * cancel button's result if none was chosen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Jalvivex.ClientTerminal.Framework.Wpf;
using Jalvivex.ClientTerminal.Framework.Wpf.Commands;
using DialogResult = System.Windows.Forms.DialogResult;
using IWin32Window = System.Windows.Forms.IWin32Window;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace Jalvivex.ClientTerminal.Part.WpfMessageBoxForm
{
    /// <summary>
    /// The message box window behind WpfMessageBox. A button's result is announced through
    /// DialogResultChanging first; a handler that sets Cancel keeps the box open. Closing the box
    /// any other way gives the cancel result.
    /// </summary>
    public partial class WpfMessageBoxView : Window, IWpfMessageBox
    {
        /// <summary>
        /// This value is what Escape selects, what a close without a selection reports, and which
        /// descriptor gets the cancel flag.
        /// </summary>
        private readonly DialogResult cancelButton;
        /// <summary>
        /// The field stays null until a selection survives DialogResultChanging.
        /// </summary>
        private DialogResult? result;

        public WpfMessageBoxView(object message, string caption, IEnumerable<WpfMessageBoxButtonDescriptor> buttonDescriptors,
            MessageBoxIcon icon, DialogResult defaultButton, DialogResult cancelButton, WpfMessageBoxMessageViewBase messageView)
        {
            this.cancelButton = cancelButton;
            InitializeComponent();

            // A null caption is replaced by the generic caption that matches the icon.
            Title = caption ?? WpfMessageBox.GetGenericDialogCaption(icon);
            // The descriptors are turned into an array once. Each button's command calls
            // SelectResult with that button's own result. The default and cancel flags come from
            // comparing results, so two descriptors with the same result would both be flagged.
            ButtonsPanel.ItemsSource = buttonDescriptors
                .Select(d => new WpfMessageBoxButtonViewModel(d.Caption, d.DialogResult,
                    new SimpleDelegateCommand((s, p) => SelectResult(d.DialogResult)), d.DialogResult == defaultButton, d.DialogResult == cancelButton))
                .ToArray();
            IconImage.Source = GetIcon(icon);

            // A message view shows the message as its data context; without one the message is shown as text.
            if (messageView != null)
            {
                messageView.DataContext = message;
                MessageHost.Content = messageView;
            }
            else
                MessageHost.Content = new TextBlock { Text = message?.ToString(), TextWrapping = TextWrapping.Wrap };
        }

        public event EventHandler<DialogResultEventArgs> DialogResultChanging;

        public IntPtr Handle => new WindowInteropHelper(this).Handle;

        public new DialogResult ShowDialog() => ShowDialog(null);

        public DialogResult ShowDialog(IWin32Window owner)
        {
            if (owner != null)
                new WindowInteropHelper(this).Owner = owner.Handle;
            base.ShowDialog();
            // Example: choosing Yes stores Yes, and Yes is returned. Closing with the caption
            // button leaves the result null, so cancelButton is returned.
            return result ?? cancelButton;
        }

        private void SelectResult(DialogResult dialogResult)
        {
            var args = new DialogResultEventArgs(dialogResult);
            // If a handler sets Cancel, the result stays unset and the window stays open.
            DialogResultChanging?.Invoke(this, args);
            if (args.Cancel)
                return;
            result = dialogResult;
            // Close triggers OnClosing, which finds the result already set and does not raise the
            // event a second time.
            Close();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // Escape takes the same path as clicking the cancel button, so handlers can veto it;
            // the key is marked handled either way.
            if (e.Key == Key.Escape)
            {
                SelectResult(cancelButton);
                e.Handled = true;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Closing by the caption button announces the cancel result like a button would.
            if (result == null && !e.Cancel)
            {
                var args = new DialogResultEventArgs(cancelButton);
                DialogResultChanging?.Invoke(this, args);
                // A vetoed announcement also cancels the close, leaving the window open with no
                // result.
                e.Cancel = args.Cancel;
            }
        }

        private static BitmapSource GetIcon(MessageBoxIcon icon)
        {
            Icon systemIcon;
            // In WinForms, Error and Stop share Hand's value, Warning shares Exclamation's and
            // Information shares Asterisk's, so these four cases cover those names too; None and
            // any other value give no image.
            switch (icon)
            {
                case MessageBoxIcon.Hand: systemIcon = SystemIcons.Error; break;
                case MessageBoxIcon.Question: systemIcon = SystemIcons.Question; break;
                case MessageBoxIcon.Exclamation: systemIcon = SystemIcons.Warning; break;
                case MessageBoxIcon.Asterisk: systemIcon = SystemIcons.Information; break;
                default: return null;
            }
            // An empty rectangle converts the whole icon.
            return Imaging.CreateBitmapSourceFromHIcon(systemIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
