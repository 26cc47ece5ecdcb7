/*
 * Front-end settings for a watch list window, layered over a backend store with a parent to
 * inherit from. The constructor wraps the backend's display settings in a rollback-tracking proxy.
 * Setting Parent requires the same front-end type and chains the display settings to the parent's.
 * Caption returns its own value only if one was set, otherwise the parent's, otherwise an empty
 * string.
 */
using System;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.WatchListControl;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.WatchListForm {
    // IWatchListFormSettings is built from its own file, with the backend and frontend interfaces.
    /// <summary>
    /// The proxy interceptor tracks property changes so edits can be rolled back; it needs the
    /// class abstract with virtual members.
    /// </summary>
    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class WatchListFormSettings : LinkableWindowPresenterSettings, IWatchListFormSettingsFrontend {
        private readonly WatchListFormSettingsBackend backend;
        private IWatchListFormSettingsFrontend parent;
        private IWatchListSettingsFrontend displaySettings;

        public WatchListFormSettings(WatchListFormSettingsBackend backend) : base(backend) {
            this.backend = backend;

            // If the backend's display settings are some other type, displaySettings stays null
            // until it is assigned through the property.
            if(backend.DisplaySettings is WatchListSettingsBackend displayBackend) {
                displaySettings = InpcRollbackProxyCreator.Instance.Create<WatchListSettings>(displayBackend);
                NotifyPropertyChanged<IWatchListSettingsFrontend>(() => this.DisplaySettings);
            }
        }

        public override ISettings Parent {
            get => base.Parent;
            set {
                // A null value also fails this test, so Parent can never be cleared.
                if(!(value is IWatchListFormSettingsFrontend))
                    throw new InvalidOperationException("Parent for " + GetType().Name + " must implement IWatchListFormSettingsFrontend interface.");

                base.Parent = value;
                parent = value as IWatchListFormSettingsFrontend;
                // Chains the display settings so they inherit from the parent too. DisplaySettings
                // must not be null at this point.
                DisplaySettings.Parent = parent.DisplaySettings;
            }
        }

        public virtual string Caption {
            get {
                // The flag tells an explicit empty title apart from an unset one, so a caption set
                // to "" still overrides the parent.
                if(backend.CaptionHasValue)
                    return backend.Caption;
                return parent != null ? parent.Caption : "";
            }
            // Any assignment marks the caption as set, and nothing here clears it back to
            // inheriting.
            set { backend.Caption = value; backend.CaptionHasValue = true; }
        }

        public virtual IWatchListSettingsFrontend DisplaySettings { get => displaySettings; set => displaySettings = value; }
    }
}
