/*
 * Presents the users list window, restricted by RestrictionRules.IsManager, which hosts a
 * user-list control and feeds it the display settings from the applied UserListFormSettings.
 * ApplySettings is the single entry point for new settings. It moves the PropertyChanged
 * subscription to the new display settings, so later filter or market edits refresh the caption.
 * Until settings are applied, PersistId is a random Guid and the caption is the translated "New".
 * A second type in the file registers a menu preset that opens this window.
 */
using System;
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Restrictions;
using Jalvivex.ClientTerminal.Framework.Menu;
using Jalvivex.ClientTerminal.Framework.Menu.Preset;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.ClientTerminal.Part.UserListControl;
using Jalvivex.Common.Utils;
using Strings = Jalvivex.ClientTerminal.Framework.Strings;

namespace Jalvivex.ClientTerminal.Part.UserListForm {
    [MenuWindow(
        AllowCreation = true,
        AllowHistory = true,
        GroupCaption = "T(_Users)",
        MenuName = "T(_Windows)",
        MenuPosition = 3,
        GroupPosition = 10,
        AutomationId = "NewUsersMenuItem")
    ]
    [IsRestrictedTo(new[] {RestrictionRules.IsManager})]
    [SettingsInstallerType(typeof (UserListFormSettingsInstaller))]
    [SettingsInterfaceInstallerType(typeof (UserListFormSettingsInterfaceInstaller))]
    public sealed class UserListFormPresenter: ManagedPresenterBase, IDisposable, IMenuWindow, ISettingsAwareWindow<UserListFormSettings>, IUserListObserver {
        public const string UserListCategoryId = "UserList";

        private readonly SimpleSettingsApplier<UserListFormSettings> settingsApplier;
        private readonly IUserListFormView view;
        private readonly UserListControlPresenter userListControlPresenter;
        private Guid uniqueId = Guid.NewGuid();

        public UserListFormPresenter(IUserListFormView view, IHotkeyManager hotkeyManager): base(view, null, hotkeyManager) {
            this.view = view;
            settingsApplier = new SimpleSettingsApplier<UserListFormSettings>(ApplySettings);
            userListControlPresenter = new UserListControlPresenter(view.GetUserListControl());
            AddDisposablePresenter(userListControlPresenter);
        }

        private void ApplySettings(UserListFormSettings oldSettings, UserListFormSettings newSettings) {
            // With no old settings the temporary Guid counts as the old id, so the first load
            // raises PersistIdChanged unless the loaded id equals that Guid.
            var oldPersistId = oldSettings != null ? oldSettings.PersistId : uniqueId.ToString();

            view.ApplySettings(newSettings);

            userListControlPresenter.ApplySettings(newSettings.DisplaySettings);

            //To reload positions save and restore positions
            if (newSettings.PersistId != oldPersistId) {
                RaisePersistIdChanged(oldPersistId, newSettings.PersistId, PersistIdChangeResponse.None);
            }

            // The handler is removed from the old display settings before it is attached to the
            // new ones, so only the current settings drive caption updates.
            if (oldSettings != null) {
                oldSettings.DisplaySettings.PropertyChanged -= OnSettingsPropertyChanged;
            }
            newSettings.DisplaySettings.PropertyChanged += OnSettingsPropertyChanged;

            // The caption is refreshed on every apply, since the new settings may carry a
            // different filter or market.
            RaiseCaptionChanged();
        }

        private void RaisePersistIdChanged(string oldpersistid, string newpersistid, PersistIdChangeResponse changeresponse) {
            EventUtil.Raise(PersistIdChanged, this, new SettingsIdChangedEventArgs(this, oldpersistid, newpersistid, changeresponse));
        }

        private void OnSettingsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs) {
            // Only filter and market changes alter the caption; all other display properties are
            // ignored here.
            if (propertyChangedEventArgs.PropertyName == Property.NameOf<UserListFormSettings, string>(s => s.DisplaySettings.Filter) 
                || propertyChangedEventArgs.PropertyName == Property.NameOf<UserListFormSettings, Jalvivex.Config.Enums.MajorMarkets>(s => s.DisplaySettings.Market)) {
                RaiseCaptionChanged();
            }
        }

        public override bool IsSame(Dictionary<string, object> parameters) {
            // Returns false for any parameters, including null.
            return false;
        }

        public override object[] Additional { 
            get { return new [] {view}; }
        }

        public override string Caption {
            get {
                var displaySettings = settingsApplier.Settings != null ? settingsApplier.Settings.DisplaySettings : null;
                // When display settings are present the string always holds at least the space.
                // For example, filter "abc" and market X give "abc X", so "New" appears only when
                // the settings or display settings are null.
                var settingsString = displaySettings != null
                    ? displaySettings.Filter + ' ' + displaySettings.Market
                    : string.Empty;

                return string.IsNullOrEmpty(settingsString) ? Strings.T("New") : settingsString;
            }
        }

        private void RaiseCaptionChanged() {
            EventUtil.Raise(CaptionChanged, this, new EventArgs());
        }

        public override string WindowType {
            get { return "UL"; }
        }

        public override event EventHandler CaptionChanged;

        public void Dispose() {
        }

        public string PersistId {
            get { 
                return settingsApplier.Settings == null ? uniqueId.ToString() : settingsApplier.Settings.PersistId;
            }
        }

        public string CategoryId {
            get { return UserListCategoryId; }
        }



        public event EventHandler<SettingsIdChangedEventArgs> CategoryChanged;
        public event EventHandler<SettingsIdChangedEventArgs> PersistIdChanged;

        protected override void HandleViewDestroyed() {
            // The view is detached before the base handles destruction.
            view.Detach();
            base.HandleViewDestroyed();
        }

        // This explicit interface member returns the same applier as the typed SettingsApplier
        // property.
        ISettingsApplier ISettingsAware.SettingsApplier {
            get { return settingsApplier; }
        }

        public ISettingsApplier<UserListFormSettings> SettingsApplier {
            get { return settingsApplier; }
        }
    }

    public class UserListFormPresetInstaller : PresetInstallerBase {
        /// <summary>
        /// Adds one preset captioned "&amp;Users List", placed directly in the menu rather than a
        /// submenu at item position 10, which opens the given window type.
        /// </summary>
        public override void InstallPresets(Type windowType, IPresetContainer container) {
            container.Add(
                new WindowPreset(WindowManager) {
                    Caption = "&Users List",
                    PutIntoSubmenu = false,
                    ItemPosition = 10,
                    PresenterType = windowType
                }
                );
        }
    }
}
