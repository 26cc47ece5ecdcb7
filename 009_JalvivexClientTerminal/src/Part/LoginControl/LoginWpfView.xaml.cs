/*
 * WPF login form code-behind: it gathers account, password, server, port and an optional
 * second-step code, and reruns field validation on every edit to enable or disable OK. On OK it
 * hands the password to the attached observer and acts on the result. Success raises LoginClicked,
 * TwoSteps reveals the code field, and any other result hides that field again. Attach must run
 * before OK is clicked or password recovery is started, because both paths use the observer and
 * the manager it stores.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Program.Restart;
using Jalvivex.ClientTerminal.Framework.Wpf;
using Jalvivex.ClientTerminal.Framework.Wpf.App;
using Jalvivex.ClientTerminal.Framework.Wpf.Commands;
using Jalvivex.ClientTerminal.Part.WebForms;

namespace Jalvivex.ClientTerminal.Part.LoginControl
{
    /// <summary>
    /// Interaction logic for LoginWpfView.xaml
    /// </summary>
    public partial class LoginWpfView : UserControl, ILoginControlView
    {
        /// <summary>
        /// Set by Attach and used only by the restore-password command; Detach leaves it in place.
        /// </summary>
        private WebForms.WebFormsManager webFormsManager;
        private LoginModel model;
        /// <summary>
        /// Set by Attach and cleared by Detach; OkButtonClick calls it directly.
        /// </summary>
        private ILoginObserver observer;
        private readonly SimpleDelegateCommand restorePasswordCommand;

        public LoginWpfView()
        {
            // Built before InitializeComponent, so RestorePasswordCommand already returns a
            // command while the XAML loads.
            restorePasswordCommand = new SimpleDelegateCommand(ExecuteRestorePasswordCommand, null);

            InitializeComponent();

            // A non-empty encrypted password from the command line is decrypted and put into the
            // password box.
            if (!string.IsNullOrEmpty(PasswordCommandLineParameter.EncryptedPassword))
                TxtPass.Password = CryptoHelper.Decrypt(PasswordCommandLineParameter.EncryptedPassword);
        }

        public SimpleDelegateCommand RestorePasswordCommand
        {
            get { return restorePasswordCommand; }
        }

        private void ExecuteRestorePasswordCommand(ICommand sender, object commandParameter)
        {
            // The server name is read from the text box when the command runs, not when the view
            // is built.
            var serverName = TxtServerName.Text;

            try
            {
                webFormsManager.RestorePassword(ThreadPresenterService.GetCurrentThreadPresenter(), serverName);
            }
            catch (WebFormInaccessibleException)
            {
                // Only WebFormInaccessibleException is turned into a message naming the address;
                // other exceptions propagate.
                WpfMessageBox.Show(ThreadPresenterService.GetCurrentThreadPresenter(), Strings.T("{0} is not a valid server address!", serverName), Strings.T("Error"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
        }

        public void Attach(ILoginObserver loginObserver, WebFormsManager manager)
        {
            observer = loginObserver;
            webFormsManager = manager;
        }

        public void Detach()
        {
            // Only the observer is cleared; the manager stays until the next Attach.
            observer = null;
        }

        public LoginModel Model
        {
            get
            {
                return model;
            }

            set
            {
                model = value;
                // Making the model the DataContext points the XAML bindings at the new instance;
                // null leaves them with no source.
                DataContext = model;
            }
        }

        public event Action LoginClicked;

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            // The finally block restores the arrow cursor even if ValidateData throws.
            Cursor = Cursors.Wait;
            try
            {
                LoginResult result = observer.ValidateData(TxtPass.Password, true);
                if (result == LoginResult.Succeded)
                {
                    // A local copy keeps a handler that unsubscribes between the null check and
                    // the call from causing a null call.
                    var eClicked = LoginClicked;
                    if (eClicked != null)
                        eClicked();

                }
                else if (result == LoginResult.TwoSteps)
                {
                    ShowCodePanel();
                }
                else
                {
                    CollapseCodePanel();
                }
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }


        public event Action CancelClicked;

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            var eClicked = CancelClicked;
            if (eClicked != null)
                eClicked();
        }

        private void MoreButtonClick(object sender, RoutedEventArgs e)
        {
            // Visibility of TxtServerName alone decides whether the click opens or closes the
            // server panel.
            if (TxtServerName.Visibility.Equals(Visibility.Visible))
            {
                CollapseServerPanel();
            }
            else
            {
                ShowServerPanel();
                // Focus moves only when the panel opens.
                TxtServerName.Focus();
            }
        }

        private void ShowServerPanel()
        {
            TxtServerName.Visibility = Visibility.Visible;
            TxtServerPort.Visibility = Visibility.Visible;
            LblServer.Visibility = Visibility.Visible;
            LblPort.Visibility = Visibility.Visible;
            // The More and Less texts are swapped so only the one for the next action shows.
            MoreText.Visibility = Visibility.Collapsed;
            LessText.Visibility = Visibility.Visible;

        }

        private void CollapseServerPanel()
        {
            TxtServerName.Visibility = Visibility.Collapsed;
            TxtServerPort.Visibility = Visibility.Collapsed;
            LblServer.Visibility = Visibility.Collapsed;
            LblPort.Visibility = Visibility.Collapsed;
            MoreText.Visibility = Visibility.Visible;
            LessText.Visibility = Visibility.Collapsed;

        }

        private void ShowCodePanel()
        {
            TxtCode.Visibility = Visibility.Visible;
            LblCode.Visibility = Visibility.Visible;
            TxtCode.Focus();
        }

        private void CollapseCodePanel()
        {
            // Clearing Model.Code keeps a code typed for an earlier attempt from staying in the
            // model.
            if (Model != null)
                Model.Code = null;
            TxtCode.Visibility = Visibility.Collapsed;
            LblCode.Visibility = Visibility.Collapsed;
        }

        public void FocusOnPassword()
        {
            // The box is emptied before focusing so the user retypes the password.
            TxtPass.Clear();
            TxtPass.Focus();
        }

        public void OnShown()
        {
            // An already filled account sends focus straight to the password.
            if (!string.IsNullOrEmpty(TxtAccount.Text))
                TxtPass.Focus();
            else
                TxtAccount.Focus();

        }

        public void ShowErrors(string errorText)
        {
            // Only null hides the panel; an empty string still shows it.
            ErrorPanel.Visibility = errorText != null ? Visibility.Visible : Visibility.Collapsed;
            LblError.Text = errorText;
        }

        private void ValidateAllFields()
        {
            // One rule object is reused and CType is changed between calls, so order matters:
            // account uses NumbersAndLetters, password and server Anything, and port OnlyNumbers.
            var loginVal = new LoginValidationRule {CType = ContentType.NumbersAndLetters};
            ValidationResult accountResult = loginVal.Validate(TxtAccount.Text, null);

            loginVal.CType = ContentType.Anything;
            ValidationResult passwordResult = loginVal.Validate(TxtPass.Password, null);
            ValidationResult serverNameResult = loginVal.Validate(TxtServerName.Text, null);
            loginVal.CType = ContentType.OnlyNumbers;

            ValidationResult portResult = loginVal.Validate(TxtServerPort.Text, null);
            var codeResult = new ValidationResult(true, null);

            // The code field counts only when the model asks for a second step. Otherwise codeResult
            // stays valid and an empty hidden code never disables OK.
            if (model != null && model.IsTwoSteps)
            {
                // CType is still OnlyNumbers from the port check, so the code is validated with
                // that setting.
                codeResult = loginVal.Validate(TxtCode.Text, null);
            }

            // OK is enabled only when all five results are valid.
            if (accountResult.IsValid && passwordResult.IsValid && serverNameResult.IsValid && portResult.IsValid && codeResult.IsValid)
                OkButton.IsEnabled = true;
            else
                OkButton.IsEnabled = false;
        }

        private void TxtPassPasswordChanged(object sender, RoutedEventArgs e)
        {
            ValidateAllFields();
            // Any edit to credentials or server hides the code field until OK yields TwoSteps
            // again.
            CollapseCodePanel();
        }

        private void TxtServerPortTextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateAllFields();
            CollapseCodePanel();
        }

        private void TxtServerNameTextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateAllFields();
            CollapseCodePanel();
        }

        private void TxtAccountTextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateAllFields();
            CollapseCodePanel();
        }

        private void TxtCodeTextChanged(object sender, TextChangedEventArgs e)
        {
            // Edits to the code only revalidate; collapsing here would hide the field being typed
            // in.
            ValidateAllFields();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Only the Control and Alt bits are compared, so Ctrl+Alt+Shift+S also matches; this
            // shortcut only opens the panel and never closes it.
            if (e.Key == Key.S && (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Alt)) == (ModifierKeys.Control | ModifierKeys.Alt))
            {
                ShowServerPanel();
            }
        }
    }
}
