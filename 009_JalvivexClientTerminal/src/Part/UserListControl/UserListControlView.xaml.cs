/*
 * A WPF user control that ties a user-list view model, built on its own Dispatcher, to settings
 * objects that can be applied at any time. Settings given before the control's Loaded event are
 * only stored and subscribed to, and Loaded applies them. Once loaded, each new settings object
 * and each property change on the current one pushes the settings to the view model and the grid
 * settings to the data grid.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;

namespace Jalvivex.ClientTerminal.Part.UserListControl
{
	public partial class UserListControlView : UserControl, IUserListControlView, IDisposable
	{
		#region Private Fields

		/// <summary>
		/// The current settings, kept so Loaded can apply them late and the change handler can be
		/// detached.
		/// </summary>
		private IUserListSettingsFrontend savedSettings;
		private bool isLoaded;

		#endregion

		#region IUserListControlView Implementation

		private readonly IUserListControlViewModel viewModel;
		public IUserListControlViewModel ViewModel => this.viewModel;

		#endregion

		#region Constructors

		public UserListControlView()
		{
			this.viewModel = UserListControlViewModel.Create(new WpfDispatcherProvider(Dispatcher));

			InitializeComponent();

			Loaded += this.UserListControlViewLoaded;
		}

		#endregion

		#region Private Functions

		private void UserListControlViewLoaded(object sender, RoutedEventArgs e)
		{
			this.isLoaded = true;

			if (this.savedSettings != null)
			{
				this.ApplySettings(this.savedSettings);
			}
		}

		#endregion

		#region IUserListControlView Implementation

		public void ApplySettings(IUserListSettingsFrontend settings)
		{
			// Detaching the old settings first means only the current object can trigger
			// reapplies, and passing the same object again doesn't add a second handler.
			UnsubscribeSettings();

			this.savedSettings = settings;
			if (this.savedSettings != null)
			{
				this.savedSettings.PropertyChanged += this.OnSavedSettingsPropertyChanged;
			}

			if (this.isLoaded && this.savedSettings != null)
			{
				ViewModel.ApplySettings(this.savedSettings);
				UserListDataGrid.ApplySettings(this.savedSettings.GridSettings);
			}
		}

		private void OnSavedSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Any property change reapplies everything, not just the changed value.
			if (this.isLoaded && this.savedSettings != null)
			{
				ViewModel.ApplySettings(this.savedSettings);
				UserListDataGrid.ApplySettings(this.savedSettings.GridSettings);
			}
		}

		private void UnsubscribeSettings()
		{
			if (this.savedSettings != null)
			{
				this.savedSettings.PropertyChanged -= this.OnSavedSettingsPropertyChanged;
			}
		}

		/// <summary>
		/// Unsubscribing here stops the settings object from keeping this view alive after
		/// disposal; the view model then leaves the services and its risk status provider.
		/// </summary>
		public void Dispose()
		{
			this.UserListDataGrid.Dispose();
			UnsubscribeSettings();
			this.viewModel.Dispose();
		}

		#endregion
	}
}
