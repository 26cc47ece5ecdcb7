/*
 * Implements the main window's view side. It builds its view model on this window's dispatcher and
 * holds an observer between Attach and Detach. It decides whether a user-initiated close needs a
 * Yes/No confirmation. ShowMessageAndCloseWithoutQuestions runs on the UI thread, shows one
 * message, then sets a flag so that the following Close skips the confirmation in the closing
 * handler.
 */
using System.Windows.Forms;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Application=System.Windows.Application;
using MessageBox=System.Windows.MessageBox;
using UserControl=System.Windows.Controls.UserControl;

namespace Jalvivex.ClientTerminal.Part.MainForm
{
    /// <summary>
    /// Interaction logic for MainWpfView.xaml
    /// </summary>
    public partial class MainWpfView : IMainFormView
    {
        private readonly MainFormViewModel viewModel;
        private IMainFormObserver observer;
        /// <summary>
        /// True only while the message box from ShowMessageAndCloseWithoutQuestions is open, so
        /// calls arriving during that time return without showing a second box.
        /// </summary>
        private bool closingMessageBoxShown;
        /// <summary>
        /// Once set, the closing handler skips the exit confirmation; nothing here resets it.
        /// </summary>
        private bool closeWithoutPrompt;

        public MainWpfView()
        {
            // The view model is given this window's Dispatcher through a provider, before
            // InitializeComponent runs.
            viewModel = MainFormViewModel.Create(new Framework.Threading.Wpf.WpfDispatcherProvider(Dispatcher));
            InitializeComponent();
        }

        public MainFormViewModel ViewModel => viewModel;

        public void Attach(IMainFormObserver mainFormObserver)
        {
            observer = mainFormObserver;
        }

        public void Detach()
        {
            observer = null;
        }

        public void ShowMessageAndCloseWithoutQuestions(string message)
        {
            Framework.UIControlMultithreadingUpdates.ExecuteInUIThread(this, () =>
                {
                    if (closingMessageBoxShown) return;

                    // After one such close has been requested, later calls do nothing.
                    if (!closeWithoutPrompt)
                    {
                        closingMessageBoxShown = true;
                        Framework.Wpf.WpfMessageBox.Show(
                            this,
                            message,
                            string.Empty,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Asterisk);

                        closingMessageBoxShown = false;

                        // Set before Close so that OnMainViewFormClosing returns early instead of
                        // asking for confirmation.
                        closeWithoutPrompt = true;
                        Close();
                    }
                });
        }

        public void OnMainViewFormClosing(object sender, FormClosingEventArgs e)
        {
            // Only closes the user starts are confirmed; any other close reason passes straight
            // through.
            if (e.CloseReason != CloseReason.UserClosing) return;
            if (closeWithoutPrompt) return;
            if (observer.DontAskOnExit) return;

            // The view model supplies the text and whether a warning icon replaces the question
            // icon.
            var message = viewModel.GetExitMessageText(out var showExclamationInMessagebox);
            Focus();
            // Give a chance to veto exit
            if (Framework.Wpf.WpfMessageBox.Show(this,
                message,
                Framework.Strings.T("Confirm exit"),
                MessageBoxButtons.YesNo,
                showExclamationInMessagebox ? MessageBoxIcon.Warning : MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.Yes)
            {
                // Any answer other than Yes keeps the window open.
                e.Cancel = true;
            }
        }

        public WindowMenu.IWindowMenuView GetWindowMenuView()
        {
            return MainMenu;
        }

        public void ApplySettings(IMainFormSettingsFrontend settings)
        {
            viewModel.ApplySettings(settings);

            // should be initialized here, not in Attach because View didn't exist at that moment
            LinkSettingsView.ViewModel.SelectedPersistId = settings.PersistId;
            LinkSettingsView.ViewModel.SelectedCategoryId = "Main";
        }

        public MainControl.MainControlView GetMainControlView()
        {
            return MainControl;
        }
    }
}
