/*
 * Shows the dialog for a window that ended because of an error, and returns whether the user chose
 * to restore it. The constructor fills the dependency properties that the XAML presents, and the
 * buttons record the choice in MyDialogResult before closing. Key-up handling lets the user copy
 * the exception text or toggle a larger details layout. ShowDetails is shared state whose change
 * callback resizes the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Manager.Views.Wpf;

namespace Jalvivex.ClientTerminal.Part.WindowCrashDialog
{
    /// <summary>
    /// Interaction logic for WindowCrashDialogView.xaml
    /// </summary>
    public partial class WindowCrashDialogView : ManagedWpfViewBase
    {
        public WindowCrashDialogView(Exception exception, string exceptionAdvice, string windowCaption, bool canRestore)
        {
            Exception = exception;
            ExceptionAdvice = exceptionAdvice;
            ErrorDescription = Strings.T(@"Window {0} was terminated due to an error.", windowCaption);
            CanRestore = canRestore;

            // The properties are set before InitializeComponent, so their values already exist
            // when the XAML content is created.
            InitializeComponent();
        }

        public static readonly DependencyProperty ExceptionProperty =
            DependencyProperty.Register("Exception", typeof(Exception), typeof(WindowCrashDialogView), new PropertyMetadata(null));
        public Exception Exception
        {
            get { return (Exception)GetValue(ExceptionProperty); }
            set { SetValue(ExceptionProperty, value); }
        }

        public static readonly DependencyProperty CanRestoreProperty =
            DependencyProperty.Register("CanRestore", typeof(bool), typeof(WindowCrashDialogView), new PropertyMetadata(false));
        public bool CanRestore
        {
            get { return (bool)GetValue(CanRestoreProperty); }
            set { SetValue(CanRestoreProperty, value); }
        }

        public static readonly DependencyProperty ErrorDescriptionProperty =
            DependencyProperty.Register("ErrorDescription", typeof(string), typeof(WindowCrashDialogView), new PropertyMetadata(null));
        public string ErrorDescription
        {
            get { return (string)GetValue(ErrorDescriptionProperty); }
            set { SetValue(ErrorDescriptionProperty, value); }
        }

        public static readonly DependencyProperty ExceptionAdviceProperty =
            DependencyProperty.Register("ExceptionAdvice", typeof(string), typeof(WindowCrashDialogView), new PropertyMetadata(null));
        public string ExceptionAdvice
        {
            get { return (string)GetValue(ExceptionAdviceProperty); }
            set { SetValue(ExceptionAdviceProperty, value); }
        }

        /// <summary>
        /// Sets the size from the new ShowDetails value: true gives 640 by 480, false gives 522 by
        /// 174. WPF runs this callback only when the value changes, and the default is false, so
        /// the compact size is not applied here at construction.
        /// </summary>
        private static void ShowDetailsPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var dialog = (WindowCrashDialogView)dependencyObject;
            if ((bool)dependencyPropertyChangedEventArgs.NewValue)
            {
                dialog.Width = 640;
                dialog.Height = 480;
            }
            else
            {
                dialog.Width = 522;
                dialog.Height = 174;
            }
        }
        public static readonly DependencyProperty ShowDetailsProperty =
            DependencyProperty.Register("ShowDetails", typeof(bool), typeof(WindowCrashDialogView), new PropertyMetadata(false, ShowDetailsPropertyChangedCallback));
        public bool ShowDetails
        {
            get { return (bool)GetValue(ShowDetailsProperty); }
            set { SetValue(ShowDetailsProperty, value); }
        }

        /// <summary>
        /// Stays null until one of the two buttons is clicked; afterwards it is true for Restore
        /// and false for Close, and the caller reads it once the window has closed.
        /// </summary>
        public bool? MyDialogResult { get; set; }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            MyDialogResult = false;
            Close();
        }

        private void RestoreButtonClick(object sender, RoutedEventArgs e)
        {
            MyDialogResult = true;
            Close();
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            // This runs on key release, so Ctrl must still be held when C comes up.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (e.Key == Key.C)
                {
                    // Exception.ToString() includes the exception type, message and stack trace,
                    // and any inner exceptions, so the clipboard gets the full report rather than
                    // only the message.
                    Clipboard.SetDataObject(Exception.ToString());
                    e.Handled = true;
                    return;
                }
            }

            // Ctrl, Shift and Alt must all still be held when D is released; each such release
            // flips ShowDetails, so a second press returns the dialog to its compact size.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                    {
                        if (e.Key == Key.D)
                        {
                            ShowDetails = !ShowDetails;
                            e.Handled = true;
                            return;
                        }
                    }
                }
            }

            base.OnPreviewKeyDown(e);
        }
    }
}
