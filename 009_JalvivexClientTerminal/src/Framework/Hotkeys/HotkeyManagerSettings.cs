/*
 * Settings frontend for HotkeyManager. It wraps a HotkeyManagerSettingsBackend and exposes the
 * backend's binding list through a wrapper that reads and writes the backend's BindingsHasValue
 * flag. Setting Parent links that wrapper to the parent's binding list.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;
using System;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys {
    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class HotkeyManagerSettings : AbstractSettings, IHotkeyManagerSettingsFrontend {
        private readonly HotkeyManagerSettingsBackend backend;

        /// <summary>
        /// When the backend has no binding list, bindings stays null, and setting Parent then
        /// links no binding list.
        /// </summary>
        public HotkeyManagerSettings(HotkeyManagerSettingsBackend backend) : base(backend) {
            this.backend = backend;

            this.bindings = backend.Bindings != null
                ? new SettingsBindingListCollectionWrapper<HotkeyBindingItem>(backend.Bindings, () => backend.BindingsHasValue, b => backend.BindingsHasValue = b, this)
                : null;
        }

        private IHotkeyManagerSettingsFrontend parent;
        /// <summary>
        /// A value not implementing IHotkeyManagerSettingsFrontend, null included, throws before
        /// base.Parent changes, so the old parent stays.
        /// </summary>
        public override ISettings Parent {
            get { return base.Parent; }
            set {
                if (!(value is IHotkeyManagerSettingsFrontend))
                    throw new InvalidOperationException("Parent for " + this.GetType().Name + " must implement IHotkeyManagerSettingsFrontend interface.");

                base.Parent = value;
                this.parent = value as IHotkeyManagerSettingsFrontend;
                if (this.bindings != null)
                    this.bindings.Parent = this.parent.Bindings;
            }
        }

        /// <summary>
        /// HotkeyManager reads this list when settings are applied, so it must be non-null there.
        /// </summary>
        private SettingsBindingListCollectionWrapper<HotkeyBindingItem> bindings;
        public virtual ISettingsBindingList<HotkeyBindingItem> Bindings { get { return this.bindings; } }
    }
}
