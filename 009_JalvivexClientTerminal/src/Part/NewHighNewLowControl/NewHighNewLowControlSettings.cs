/*
 * Stores the settings for the new-high/new-low panel: a font, grid settings, and From/To bounds
 * for four filter values. The backend holds the raw values plus a HasValue flag for each setting.
 * The frontend reads a value from the backend only when its flag is set; otherwise it asks its
 * parent frontend, and failing that it returns a fixed default. Setting a value through the
 * frontend writes the backend and raises the flag, so that value then overrides the parent.
 * Assigning Parent also links the grid settings to the parent's grid settings.
 */
using System;
using System.Drawing;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Config.Reader.Impl.Inpc;
using Jalvivex.Config.Reader.Settings.Attributes;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.NewHighNewLowControl
{
    /// <summary>
    /// Contract the view model reads its ranges from; the view model hands GridSettings straight to
    /// its grid.
    /// </summary>
    public interface INewHighNewLowControlSettingsFrontend : INewHighNewLowControlSettings, ISettings
    {
        [Provides]
        IDataGridSettingsFrontend GridSettings { get; set; }
    }

    // INewHighNewLowControlSettings and INewHighNewLowControlSettingsBackend are built from their own files, the fuller copies.

    [FrontendSettingsType(typeof (NewHighNewLowControlSettings))]
    public class NewHighNewLowControlSettingsBackend : AbstractSettingsBackend, INewHighNewLowControlSettingsBackend
    {
        /// <summary>
        /// Default grid backend; the frontend constructor wraps it in a proxy only when it is a
        /// DataGridSettingsBackend, as this one is.
        /// </summary>
        protected IDataGridSettingsBackend gridSettings = new DataGridSettingsBackend();
        protected StorableFont font = new Font("Tahoma", 10, FontStyle.Regular);
        /// <summary>
        /// These initial values equal the fallbacks hard-coded in the frontend getters. The
        /// frontend reads them only once the matching HasValue flag is set, so a freshly built
        /// backend still defers to the parent.
        /// </summary>
        protected decimal averageVolumeFrom = 500000;
        protected decimal averageVolumeTo = 1000000000;
        protected decimal priceFrom = 10;
        protected decimal priceTo = 10000;
        protected decimal todayVolatilityFrom = 0;
        protected decimal todayVolatilityTo = 1000;
        protected decimal todayVolumeFrom = 0;
        protected decimal todayVolumeTo = 1000000000;

        public IDataGridSettingsBackend GridSettings
        {
            get { return gridSettings; }
            set { gridSettings = value; }
        }

        public StorableFont Font
        {
            get { return font; }
            set { font = value; }
        }

        /// <summary>
        /// HasValue flags start false. The frontend setters only ever set them to true, so a value,
        /// once set, keeps overriding the parent.
        /// </summary>
        public bool FontHasValue { get; set; }

        public decimal AverageVolumeFrom
        {
            get { return averageVolumeFrom; }
            set { averageVolumeFrom = value; }
        }

        public bool AverageVolumeFromHasValue { get; set; }

        public decimal AverageVolumeTo
        {
            get { return averageVolumeTo; }
            set { averageVolumeTo = value; }
        }

        public bool AverageVolumeToHasValue { get; set; }

        public decimal PriceFrom
        {
            get { return priceFrom; }
            set { priceFrom = value; }
        }

        public bool PriceFromHasValue { get; set; }

        public decimal PriceTo
        {
            get { return priceTo; }
            set { priceTo = value; }
        }

        public bool PriceToHasValue { get; set; }

        public decimal TodayVolatilityFrom
        {
            get { return todayVolatilityFrom; }
            set { todayVolatilityFrom = value; }
        }

        public bool TodayVolatilityFromHasValue { get; set; }

        public decimal TodayVolatilityTo
        {
            get { return todayVolatilityTo; }
            set { todayVolatilityTo = value; }
        }

        public bool TodayVolatilityToHasValue { get; set; }

        public decimal TodayVolumeFrom
        {
            get { return todayVolumeFrom; }
            set { todayVolumeFrom = value; }
        }

        public bool TodayVolumeFromHasValue { get; set; }

        public decimal TodayVolumeTo
        {
            get { return todayVolumeTo; }
            set { todayVolumeTo = value; }
        }

        public bool TodayVolumeToHasValue { get; set; }
    }

    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class NewHighNewLowControlSettings : AbstractSettings, INewHighNewLowControlSettingsFrontend
    {
        /// <summary>
        /// Holds this level's own values and HasValue flags; every getter checks it first.
        /// </summary>
        private readonly NewHighNewLowControlSettingsBackend backend;
        /// <summary>
        /// Typed copy of Parent used for the fallback in each getter. It is null until Parent is
        /// assigned, and while it is null the getters go straight to their defaults.
        /// </summary>
        private INewHighNewLowControlSettingsFrontend parent;
        /// <summary>
        /// Proxy over the backend's grid settings; it stays null when the backend's grid settings
        /// are not a DataGridSettingsBackend.
        /// </summary>
        private IDataGridSettingsFrontend gridSettings;

        public NewHighNewLowControlSettings(NewHighNewLowControlSettingsBackend backend)
            : base(backend)
        {
            this.backend = backend;
            // The cast selects the concrete backend type the proxy creator is given. Any other
            // implementation leaves gridSettings unset and raises no change notification.
            var dataGridSettingsBackend = backend.GridSettings as DataGridSettingsBackend;
            if (dataGridSettingsBackend != null)
            {
                gridSettings = InpcRollbackProxyCreator.Instance.Create<DataGridSettings>(dataGridSettingsBackend);
                NotifyPropertyChanged(() => GridSettings);
            }
        }

        public override ISettings Parent 
        { 
            get { return base.Parent; } 
            set
            {
                // Rejects any parent that is not a frontend of this same kind, including null,
                // because the getters read the typed parent's properties. The exception is thrown
                // before base.Parent changes.
                if (!(value is INewHighNewLowControlSettingsFrontend))
                {
                    throw new InvalidOperationException("Parent for " + GetType().Name + " must implement INewHighNewLowControlSettingsFrontend interface.");
                }
                base.Parent = value;
                parent = value as INewHighNewLowControlSettingsFrontend;
                // Gives the grid settings the parent's grid settings as their own parent,
                // mirroring this level's chain.
                GridSettings.Parent = parent.GridSettings;
            }
        }

        public virtual IDataGridSettingsFrontend GridSettings
        {
            get { return gridSettings; }
            set { gridSettings = value; }
        }

        /// <summary>
        /// Same three-step lookup as every getter below: own flagged value, then parent, then fixed
        /// default. Example: with FontHasValue false and no parent, a 10 pt regular Tahoma font is
        /// returned, built fresh on each call.
        /// </summary>
        public virtual StorableFont Font
        {
            get
            {
                if (backend.FontHasValue)
                {
                    return backend.Font;
                }
                if (parent != null)
                {
                    return parent.Font;
                }
                return new Font("Tahoma", 10, FontStyle.Regular);
            }
            set
            {
                // The flag is raised even when the value equals the parent's, so this value keeps
                // precedence if the parent changes later.
                backend.Font = value;
                backend.FontHasValue = true;
            }
        }

        public virtual decimal AverageVolumeFrom
        {
            get
            {
                if (backend.AverageVolumeFromHasValue)
                {
                    return backend.AverageVolumeFrom;
                }
                if (parent != null)
                {
                    return parent.AverageVolumeFrom;
                }
                return 500000;
            }
            set
            {
                backend.AverageVolumeFrom = value;
                backend.AverageVolumeFromHasValue = true;
            }
        }

        public virtual decimal AverageVolumeTo
        {
            get
            {
                if (backend.AverageVolumeToHasValue)
                {
                    return backend.AverageVolumeTo;
                }
                if (parent != null)
                {
                    return parent.AverageVolumeTo;
                }
                return 1000000000;
            }
            set
            {
                backend.AverageVolumeTo = value;
                backend.AverageVolumeToHasValue = true;
            }
        }

        public virtual decimal PriceFrom
        {
            get
            {
                if (backend.PriceFromHasValue)
                {
                    return backend.PriceFrom;
                }
                if (parent != null)
                {
                    return parent.PriceFrom;
                }
                // Example: with PriceFromHasValue false and a parent PriceFrom of 5, this getter
                // returns 5; with no parent it returns 10.
                return 10;
            }
            set
            {
                backend.PriceFrom = value;
                backend.PriceFromHasValue = true;
            }
        }

        public virtual decimal PriceTo
        {
            get
            {
                if (backend.PriceToHasValue)
                {
                    return backend.PriceTo;
                }
                if (parent != null)
                {
                    return parent.PriceTo;
                }
                return 10000;
            }
            set
            {
                backend.PriceTo = value;
                backend.PriceToHasValue = true;
            }
        }

        public virtual decimal TodayVolatilityFrom
        {
            get
            {
                if (backend.TodayVolatilityFromHasValue)
                {
                    return backend.TodayVolatilityFrom;
                }
                if (parent != null)
                {
                    return parent.TodayVolatilityFrom;
                }
                // Default lower bound is 0, paired with 1000 as the upper bound.
                return 0;
            }
            set
            {
                backend.TodayVolatilityFrom = value;
                backend.TodayVolatilityFromHasValue = true;
            }
        }

        public virtual decimal TodayVolatilityTo
        {
            get
            {
                if (backend.TodayVolatilityToHasValue)
                {
                    return backend.TodayVolatilityTo;
                }
                if (parent != null)
                {
                    return parent.TodayVolatilityTo;
                }
                return 1000;
            }
            set
            {
                backend.TodayVolatilityTo = value;
                backend.TodayVolatilityToHasValue = true;
            }
        }

        public virtual decimal TodayVolumeFrom
        {
            get
            {
                if (backend.TodayVolumeFromHasValue)
                {
                    return backend.TodayVolumeFrom;
                }
                if (parent != null)
                {
                    return parent.TodayVolumeFrom;
                }
                return 0;
            }
            set
            {
                backend.TodayVolumeFrom = value;
                backend.TodayVolumeFromHasValue = true;
            }
        }

        public virtual decimal TodayVolumeTo
        {
            get
            {
                if (backend.TodayVolumeToHasValue)
                {
                    return backend.TodayVolumeTo;
                }
                if (parent != null)
                {
                    return parent.TodayVolumeTo;
                }
                // Last of the eight range properties. The view model rebuilds its subscriptions
                // when any of these eight property names changes.
                return 1000000000;
            }
            set
            {
                backend.TodayVolumeTo = value;
                backend.TodayVolumeToHasValue = true;
            }
        }
    }
}
