/*
 * Frontend settings for the totals row, on top of a backend that stores the values. A parent of
 * the same interface can be set: SizeUnits resolves from the backend's own value, then from the
 * parent, then falls back to Shares. Setting the parent also makes the parent's grid settings the
 * parent of this object's grid settings.
 */
namespace Jalvivex.ClientTerminal.Part.TotalPositionRowControl
{
    using System;
    using Castle.Core;
    using Jalvivex.ClientTerminal.CustomControl.Grid;
    using Common.Utils;
    using Framework.Formatting;
    using Framework.Settings;
    using Framework.Settings.Applier;
    using Config.Reader.Impl.Inpc;

    [Interceptor(typeof (InpcRollbackInterceptor))]
    public abstract class TotalPositionRowControlSettings : AbstractSettings, ITotalPositionRowControlSettingsFrontend
    {
        private readonly TotalPositionRowControlSettingsBackend backend;
        private ITotalPositionRowControlSettingsFrontend parent;
        private IDataGridSettingsFrontend gridSettings;

        public TotalPositionRowControlSettings(TotalPositionRowControlSettingsBackend backend)
            : base(backend)
        {
            this.backend = backend;
            // Grid settings are wrapped only when the backend holds a DataGridSettingsBackend;
            // otherwise gridSettings stays null until GridSettings is assigned, and the Parent
            // setter reads GridSettings.
            var b = backend.GridSettings as DataGridSettingsBackend;
            if (b != null)
            {
                gridSettings = InpcRollbackProxyCreator.Instance.Create<DataGridSettings>(b);
                NotifyPropertyChanged(() => GridSettings);
            }
        }

        public override ISettings Parent
        {
            get { return base.Parent; }
            set
            {
                // Any value that does not implement ITotalPositionRowControlSettingsFrontend is
                // rejected, and that includes null, because `is` is false for null.
                if (!(value is ITotalPositionRowControlSettingsFrontend))
                {
                    throw new InvalidOperationException(
                        "Parent for " + GetType().Name +
                        " must implement ITotalPositionRowControlSettingsFrontend interface.");
                }

                base.Parent = value;
                parent = value as ITotalPositionRowControlSettingsFrontend;
                // Keeps the grid settings' parent chain in step with this object's parent.
                GridSettings.Parent = parent.GridSettings;
            }
        }
        
        public virtual IDataGridSettingsFrontend GridSettings
        {
            get { return gridSettings; }
            set { gridSettings = value; }
        }

        public virtual SizeUnits SizeUnits
        {
            get
            {
                // Resolution order is own stored value, then parent, then Shares. With
                // SizeUnitsHasValue false and a parent set, the result is whatever the parent
                // resolves, which may itself come from its parent.
                if (backend.SizeUnitsHasValue)
                {
                    return backend.SizeUnits;
                }

                if (parent != null)
                {
                    return parent.SizeUnits;
                }

                return SizeUnits.Shares;
            }
            set
            {
                // Any assignment marks the value as present, so the parent is no longer consulted;
                // this setter cannot turn the flag back to false.
                backend.SizeUnits = value;
                backend.SizeUnitsHasValue = true;
            }
        }
    }
}
