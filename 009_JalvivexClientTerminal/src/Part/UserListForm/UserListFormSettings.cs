/*
 * Holds the users list window settings in two layers: a plain backend with window settings and a
 * nested display-settings backend, and an abstract frontend that wraps it and builds a proxied
 * display-settings frontend from the nested backend. Setting the frontend's Parent also links the
 * display settings to the parent's display settings, so both levels inherit together. The
 * installers provide hardcoded defaults and describe how the settings group and editor pane
 * appear. The pane's editors are bound to window and display properties.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Menu;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.ClientTerminal.Part.Settings.Pane;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.ColumnsCollectionEditor;
using Jalvivex.ClientTerminal.Part.UserListControl;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;
using Creator = Jalvivex.Config.Reader.Impl.Inpc.InpcRollbackProxyCreator;
using Strings = Jalvivex.ClientTerminal.Framework.Strings;

namespace Jalvivex.ClientTerminal.Part.UserListForm {
    public class UserListFormSettingsInstaller : ISettingsInstaller {
        /// <summary>
        /// Both branches build the same backend, so only the persistId passed in varies.
        /// </summary>
        public ISettings GetHardcodedDefaults(string persistId, Type windowType) {
            return persistId == UserListFormPresenter.UserListCategoryId
                ? new UserListFormSettingsBackend {PersistId = persistId, WindowSettings = WindowPositionSettingsExtensions.CreateDefault()}.WrapBackend()
                : new UserListFormSettingsBackend {PersistId = persistId, WindowSettings = WindowPositionSettingsExtensions.CreateDefault()}.WrapBackend();
        }
    }

    [FrontendSettingsType(typeof (UserListFormSettings))]
    public class UserListFormSettingsBackend: WindowPresenterSettingsBackend, IUserListFormSettingsBackend {
        /// <summary>
        /// Starts as a fresh UserListSettingsBackend, so a new backend carries display settings
        /// unless the setter replaces them.
        /// </summary>
        protected IUserListSettingsBackend displaySettings = new UserListSettingsBackend();

        public IUserListSettingsBackend DisplaySettings {
            get { return displaySettings; }
            set { displaySettings = value; }
        }
    }

    /// <summary>
    /// Abstract, so it is only created as a subclass; the attribute attaches
    /// InpcRollbackInterceptor to it.
    /// </summary>
    [Interceptor(typeof (InpcRollbackInterceptor))]
    public abstract class UserListFormSettings: WindowPresenterSettings, IUserListFormSettingsFrontend {
        private readonly UserListFormSettingsBackend backend;
        private IUserListFormSettingsFrontend parent;
        private IUserListSettingsFrontend displaySettings;

        public UserListFormSettings(UserListFormSettingsBackend backend): base(backend) {
            this.backend = backend;

            // A proxied frontend is created only when the backend's display settings are a
            // UserListSettingsBackend; any other implementation leaves DisplaySettings null.
            var displaySettingsReal = this.backend.DisplaySettings as UserListSettingsBackend;
            if (displaySettingsReal != null) {
                this.displaySettings = Creator.Instance.Create<UserListSettings>(displaySettingsReal);
                NotifyPropertyChanged(() => DisplaySettings);
            }
        }

        public override ISettings Parent {
            get { return base.Parent; }
            set {
                // Any parent that is not an IUserListFormSettingsFrontend, including null, throws
                // before anything changes.
                if (!(value is IUserListFormSettingsFrontend))
                    throw new InvalidOperationException("Parent for " + GetType().Name + " must implement IUserListFormSettingsFrontend interface.");

                base.Parent = value;

                // The base parent is set first, and then the display settings are chained to the
                // parent's display settings.
                parent = value as IUserListFormSettingsFrontend;
                DisplaySettings.Parent = parent.DisplaySettings;
            }
        }

        public virtual IUserListSettingsFrontend DisplaySettings {
            get { return displaySettings; }
            set { displaySettings = value; }
        }
    }

    public class UserListFormSettingsInterfaceInstaller : ISettingsInterfaceInstaller {
        public void SetUpSettingsGroup(IGroupSettingsObject settings, Type windowType) {
            settings
                .SetGroupName(Strings.T("User List"))
                .ShowGroupItemId(UserListFormPresenter.UserListCategoryId)
                .ShowPersistId(UserListFormPresenter.UserListCategoryId, null, Strings.T("All windows"))
                .ShowOpenWindows(true);
        }

        public void BuildSettingPane(IEditorPane editorPane, ISettings settings, Type windowType) {
            // The cast throws InvalidCastException for settings of any other type.
            var casted = (UserListFormSettings) settings;

            // Each editor is bound to the object whose property it edits: TopMost on
            // WindowSettings and the rest on DisplaySettings. Columns are edited through their
            // "Header" and "Visible" properties.
            editorPane
                .AddBoolEditor(Strings.T("Always on top"), casted.WindowSettings, () => casted.WindowSettings.TopMost)

                .AddColumnsCollectionEditor(Strings.T("Order and Visibility of the Columns"),
                    casted.DisplaySettings.GridSettings.ColumnSettings, "Header", "Visible")
                .AddFontEditor(Strings.T("Table font"), casted.DisplaySettings, () => casted.DisplaySettings.Font)
                .AddColorEditor(Strings.T("Default Font Color"), casted.DisplaySettings, () => casted.DisplaySettings.DefaultFontColor, false)
                .AddColorEditor(Strings.T("Grid Background Color"), casted.DisplaySettings, () => casted.DisplaySettings.GridBackgroundColor, false)
                .AddColorEditor(Strings.T("Selection Background Color"), casted.DisplaySettings, () => casted.DisplaySettings.SelectionBackgroundColor, false)
            ;
        }

    }
}
