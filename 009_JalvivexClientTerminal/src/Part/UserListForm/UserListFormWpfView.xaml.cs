/*
 * Hosts a user list in a WPF window. The view model is built on this window's dispatcher and is
 * released by Detach. Settings are applied to both the view model and the base window.
 * IWindowOperations close and activation requests go straight to the window's own members.
 */
using System;
using System.Windows;
using Jalvivex.ClientTerminal.CustomControl.SettingsPopup;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using Jalvivex.ClientTerminal.Part.Settings.Common;
using Jalvivex.ClientTerminal.Part.UserListControl;

namespace Jalvivex.ClientTerminal.Part.UserListForm
{
    /// <summary>
    /// Interaction logic for UserListFormWpfView.xaml
    /// </summary>
    public partial class UserListFormWpfView : SettingsAwareWpfWindow, IUserListFormView
    {
        private readonly UserListFormViewModel viewModel;

        public UserListFormWpfView()
        {
            // The view model is created before InitializeComponent, so it already exists while the
            // XAML is loaded.
            viewModel = UserListFormViewModel.Create(new WpfDispatcherProvider(Dispatcher));

            InitializeComponent();
        }

        public UserListFormViewModel ViewModel => viewModel;

        public void Detach()
        {
            // Disposes only the view model. The window stays open.
            viewModel.Dispose();
        }

        public void ApplySettings(UserListFormSettings settings)
        {
            viewModel.ApplySettings(settings);
            // The base window receives only the window part of the settings.
            base.ApplySettings(settings.WindowSettings);
        }

        public IUserListControlView GetUserListControl()
        {
            return UserListControlView;
        }

        #region Implementation of IWindowOperations

        void IWindowOperations.Close()
        {
            Close();
        }

        event EventHandler IWindowOperations.Activated
        {
            // Handlers are attached directly to the window's own Activated event.
            add { Activated += value; }
            remove { Activated -= value; }
        }

        #endregion
    }
}
