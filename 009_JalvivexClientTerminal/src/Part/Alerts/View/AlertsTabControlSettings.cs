/*
 * Pairs a settings backend that holds data-grid settings with an intercepted frontend that wraps
 * it. The frontend constructor wraps the backend's grid settings in a DataGridSettings proxy, but
 * only when they are a DataGridSettingsBackend. Setting Parent requires a parent that is also an
 * alerts tab control frontend. It then links this grid settings to the parent's grid settings, so
 * the grids inherit settings in the same chain as their owners.
 */
using System;
using Castle.Core;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Config.Reader.Impl.Inpc;

namespace Jalvivex.ClientTerminal.Part.Alerts.View
{
    [FrontendSettingsType(typeof(AlertsTabControlSettings))]
    public class AlertsTabControlSettingsBackend : AbstractSettingsBackend, IAlertsTabControlSettingsBackend
    {
        public IDataGridSettingsBackend GridSettings
        {
            get => gridSettings;
            set => gridSettings = value;
        }

        /// <summary>
        /// Starts with a fresh backend so GridSettings is non-null unless something replaces it.
        /// </summary>
        protected IDataGridSettingsBackend gridSettings = new DataGridSettingsBackend();

    }

    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class AlertsTabControlSettings : AbstractSettings, IAlertsTabControlSettingsFrontend
    {
        private readonly AlertsTabControlSettingsBackend backend;
        private IAlertsTabControlSettingsFrontend parent;
        private IDataGridSettingsFrontend gridSettings;

        public AlertsTabControlSettings(AlertsTabControlSettingsBackend backend)
            : base(backend)
        {
            this.backend = backend;

            var backend1 = backend.GridSettings as DataGridSettingsBackend;
            // Any other backend type leaves gridSettings null, and assigning Parent would then
            // fail on the GridSettings.Parent line.
            if (backend1 != null)
            {
                this.gridSettings = InpcRollbackProxyCreator.Instance.Create<DataGridSettings>(backend1);
                this.NotifyPropertyChanged(() => this.GridSettings);
            }
        }

        public override ISettings Parent
        {
            get => base.Parent;
            set
            {
                // A null value also fails this check, so a parent can't be cleared; it throws
                // instead.
                if (!(value is IAlertsTabControlSettingsFrontend))
                    throw new InvalidOperationException("Parent for " + GetType().Name +
                                                        " must implement IAlertsTabControlSettingsFrontend interface.");
                base.Parent = value;
                parent = value as IAlertsTabControlSettingsFrontend;
                this.GridSettings.Parent = parent.GridSettings;
            }
        }

        public virtual IDataGridSettingsFrontend GridSettings
        {
            get => gridSettings;
            set => gridSettings = value;
        }
    }
}
