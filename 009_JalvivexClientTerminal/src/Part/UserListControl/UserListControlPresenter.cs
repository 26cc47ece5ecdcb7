/*
 * Connects a user list view to settings changes: the presenter builds a settings applier around
 * ApplySettings, exposes it through both the generic and non-generic SettingsApplier properties,
 * and disposes the view when told it was destroyed.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Framework.Manager;
namespace Jalvivex.ClientTerminal.Part.UserListControl {
	public class UserListControlPresenter : IUserListControlObserver, ISettingsAware<IUserListSettingsFrontend>, ISettingsAware, IDisposablePresenter {
		readonly SimpleSettingsApplier<IUserListSettingsFrontend> settingsApplier;
		readonly IUserListControlView view;

		public UserListControlPresenter( IUserListControlView view ) {
			this.view = view;
			settingsApplier = new SimpleSettingsApplier<IUserListSettingsFrontend>( ApplySettings );
		}

		/// <summary>
		/// Only the new settings reach the view; oldSettings is ignored.
		/// </summary>
		void ApplySettings(IUserListSettingsFrontend oldSettings, IUserListSettingsFrontend newSettings) {
			view.ApplySettings( newSettings );
		}

		public void HandleViewDestroyed() {
			view.Dispose();
		}

		/// <summary>
		/// Returns the same applier instance as the generic property, so both interfaces drive one
		/// callback.
		/// </summary>
		ISettingsApplier ISettingsAware.SettingsApplier => settingsApplier;

		public ISettingsApplier<IUserListSettingsFrontend> SettingsApplier => settingsApplier;
	}
}
