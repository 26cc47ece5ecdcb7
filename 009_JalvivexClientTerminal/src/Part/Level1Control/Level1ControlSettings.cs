/*
 * Holds Level 1 control settings in two layers: a backend keeps raw values with HasValue flags
 * plus grid settings, and a frontend resolves each value from its own backend, then its parent,
 * then a default (Shares for SizeUnits, false for both flags). Setting a value always raises its
 * flag, so the parent is no longer consulted for it. The grid settings get their own frontend,
 * whose parent follows this object's parent.
 */
using System;
using System.Linq.Expressions;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.Level1Control
{
    [FrontendSettingsType(typeof (Level1ControlSettings))]
    public class Level1ControlSettingsBackend : AbstractSettingsBackend, ILevel1ControlSettingsBackend
    {
        protected SizeUnits sizeUnits;
        protected bool showFractionalLots;
        protected bool showLotPrice;

        public SizeUnits SizeUnits
        {
            get { return sizeUnits; }
            set { sizeUnits = value; }
        }

        public bool SizeUnitsHasValue { get; set; }

        public bool ShowFractionalLots
        {
            get { return showFractionalLots; }
            set { showFractionalLots = value; }
        }

        public bool ShowFractionalLotsHasValue { get; set; }

        public bool ShowLotPrice
        {
            get { return showLotPrice; }
            set { showLotPrice = value; }
        }

        public bool ShowLotPriceHasValue { get; set; }

        public IDataGridSettingsBackend GridSettings
        {
            get { return gridSettings; }
            set { gridSettings = value; }
        }

        /// <summary>
        /// Every new backend starts with its own grid settings backend, so GridSettings is non-null
        /// unless replaced.
        /// </summary>
        protected IDataGridSettingsBackend gridSettings = new DataGridSettingsBackend();
    }

    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class Level1ControlSettings : AbstractSettings, ILevel1ControlSettingsFrontend
    {
        private readonly Level1ControlSettingsBackend backend;
        private ILevel1ControlSettingsFrontend parent;
        private IDataGridSettingsFrontend gridSettings;

        public Level1ControlSettings(Level1ControlSettingsBackend backend) : base(backend)
        {
            this.backend = backend;
            // A grid frontend is created only when the backend's grid settings is a
            // DataGridSettingsBackend; otherwise gridSettings stays null.
            var colSettingsBackend = backend.GridSettings as DataGridSettingsBackend;
            if (colSettingsBackend != null)
            {
                gridSettings = InpcRollbackProxyCreator.Instance.Create<DataGridSettings>(colSettingsBackend);
                // Raised so listeners learn that GridSettings now holds a value.
                NotifyPropertyChanged(() => GridSettings);
            }
        }

        public override ISettings Parent
        {
            get { return base.Parent; }
            set
            {
                // The type check comes before base.Parent is assigned, so a rejected value changes
                // nothing and throws InvalidOperationException.
                var frontendParent = value as ILevel1ControlSettingsFrontend;
                if (frontendParent == null)
                    throw new InvalidOperationException("Parent for " + GetType().Name + " must implement ILevel1ControlSettingsFrontend interface.");
                base.Parent = value;
                parent = value as ILevel1ControlSettingsFrontend;
                // Keeps the grid settings' parent chain in line with this object's own parent.
                GridSettings.Parent = parent.GridSettings;
            }
        }

        public virtual SizeUnits SizeUnits
        {
            get
            {
                if (backend.SizeUnitsHasValue)
                    return backend.SizeUnits;
                if (parent != null)
                    return parent.SizeUnits;
                return SizeUnits.Shares;
            }
            set
            {
                backend.SizeUnits = value;
                backend.SizeUnitsHasValue = true;
            }
        }

        public virtual bool ShowFractionalLots
        {
            get
            {
                if (backend.ShowFractionalLotsHasValue)
                    return backend.ShowFractionalLots;
                // Example: with the flag unset and a parent resolving to true this gives true;
                // after setting false here it stays false whatever the parent holds; with no
                // parent it is false.
                return parent != null && parent.ShowFractionalLots;
            }
            set
            {
                backend.ShowFractionalLots = value;
                backend.ShowFractionalLotsHasValue = true;
            }
        }

        public virtual bool ShowLotPrice
        {
            get
            {
                if (backend.ShowLotPriceHasValue)
                    return backend.ShowLotPrice;
                return parent != null && parent.ShowLotPrice;
            }
            set
            {
                backend.ShowLotPrice = value;
                backend.ShowLotPriceHasValue = true;
            }
        }

        /// <summary>
        /// The setter replaces the frontend only; it does not touch backend.GridSettings or the
        /// grid's parent link.
        /// </summary>
        public virtual IDataGridSettingsFrontend GridSettings
        {
            get
            {
                return gridSettings;
            }
            set
            {
                gridSettings = value;
            }
        }
    }
}
