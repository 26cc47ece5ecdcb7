/*
 * Hosts the login pane in a WPF window and turns the pane's login and cancel clicks into the
 * window's DialogResult. The register command reads the server name from the pane's model, hides
 * the window while the web forms manager runs registration, and then shows the window again. When
 * registration returns a user name, the pane is filled with that name, switched to simulation mode
 * and focused on the password field. The IWindowOperations members pass straight through to the
 * window's own Close method and Activated event.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Manager.Views.Wpf;
using Jalvivex.ClientTerminal.Framework.Wpf;
using Jalvivex.ClientTerminal.Framework.Wpf.Commands;
using Jalvivex.ClientTerminal.Part.LoginControl;
using Jalvivex.ClientTerminal.Part.WebForms;
using Keys = System.Windows.Forms.Keys;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace Jalvivex.ClientTerminal.Part.LoginForm
{
    /// <summary>
    /// Логика взаимодействия для LoginWpfFormView.xaml
    /// </summary>
    public partial class LoginWpfFormView : ManagedWpfViewBase, ILoginFormView
    {
        private readonly WebFormsManager webFormsManager;
        private readonly SimpleDelegateCommand registerCommand;

        public LoginWpfFormView(WebFormsManager webFormsManager)
        {
            this.webFormsManager = webFormsManager;
            registerCommand = new SimpleDelegateCommand(ExecuteRegisterCommand, null);
            InitializeComponent();
            RemoveIcon();
            // Login sets DialogResult to true and cancel sets it to false, which closes the window
            // when it was opened with ShowDialog.
            Pane.LoginClicked += OnLoggedIn;
            Pane.CancelClicked += OnCancelClicked;
        }

        public SimpleDelegateCommand RegisterCommand => registerCommand;

        private void ExecuteRegisterCommand(ICommand sender, object commandParameter)
        {
            var serverName = Pane.Model.ServerName;
            // The window stays hidden during registration. It is shown again after a normal return
            // and after the caught WebFormInaccessibleException.
            Hide();
            string registrationResult = null;
            try
            {
                // A null result leaves the pane unchanged. Only a non-null user name is copied
                // into the model.
                registrationResult = webFormsManager.RegisterUser(this, serverName);
            }
            catch (WebFormInaccessibleException)
            {
                WpfMessageBox.Show(
                    this,
                    Strings.T("{0} is not a valid server address!", serverName),
                    Strings.T("Registration error"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand,
                    MessageBoxDefaultButton.Button1,
                    null);
            }
            Show();
            if (registrationResult != null)
            {
                Pane.Model.UserName = registrationResult;
                // After a successful registration, the login is switched to simulation mode and
                // focus moves to the password field.
                Pane.Model.IsSimulationMode = true;
                Pane.FocusOnPassword();
            }
        }

        private void OnLoggedIn()
        {
            DialogResult = true;
        }

        private void OnCancelClicked()
        {
            DialogResult = false;
        }

        public ILoginControlView GetLoginControlView()
        {
            return Pane;
        }

        protected override void OnShown()
        {
            base.OnShown();
            Pane.OnShown();
        }

        protected override bool OnHotkeyPressed(Keys keydata)
        {
            // Every hotkey is reported as not handled by this form.
            return false;
        }

        /// <summary>
        /// Routes IWindowOperations.Close to the WPF Window.Close method.
        /// </summary>
        void IWindowOperations.Close()
        {
            Close();
        }

        event EventHandler IWindowOperations.Activated
        {
            add { Activated += value; }
            remove { Activated -= value; }
        }
    }
}
