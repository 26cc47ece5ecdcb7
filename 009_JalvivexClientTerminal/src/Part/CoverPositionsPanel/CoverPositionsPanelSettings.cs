/*
 * Frontend settings for the cover panel that resolve each value in three layers. A value
 * explicitly stored in the backend wins; otherwise the parent settings object's value is used;
 * failing both, a built-in default applies (true for the button flags, a fixed destination string
 * for both destinations). Setting a property writes the backend and marks the value as explicitly
 * set, so from then on it overrides the parent. The parent must itself implement
 * ICoverPositionsPanelSettingsFrontend, so lookups can chain through several levels.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.CoverPositionsPanel
{
    /// <summary>
    /// The members are virtual, which lets the Castle interceptor named here wrap them on a
    /// generated proxy.
    /// </summary>
    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class CoverPositionsPanelSettings : AbstractSettings, ICoverPositionsPanelSettingsFrontend
    {
        private readonly CoverPositionsPanelSettingsBackend backend;
        /// <summary>
        /// Typed copy of base.Parent, kept in step by the Parent setter; while it is null, the
        /// getters fall back to their defaults.
        /// </summary>
        private ICoverPositionsPanelSettingsFrontend parent;

        public CoverPositionsPanelSettings(CoverPositionsPanelSettingsBackend backend)
            : base(backend)
        {
            this.backend = backend;
        }

        public override ISettings Parent
        {
            get { return base.Parent; }
            set
            {
                // A null value also fails this check, so Parent cannot be cleared through this
                // setter.
                if (!(value is ICoverPositionsPanelSettingsFrontend))
                {
                    throw new System.InvalidOperationException("Parent for " + GetType().Name + " must implement ICoverPositionsPanelSettingsFrontend interface.");
                }
                base.Parent = value;
                parent = value as ICoverPositionsPanelSettingsFrontend;
            }
        }

        #region Implementation of ICoverPositionsPanelSettings

        /// <summary>
        /// Example: with no stored value and a parent returning false, the getter returns false.
        /// After true is assigned here, it returns true whatever the parent says. With no parent
        /// and no stored value it returns true. The other three flags follow the same pattern.
        /// </summary>
        public virtual bool IsCoverAllButtonVisible
        {
            get
            {
                if (backend.IsCoverAllButtonVisibleHasValue)
                {
                    return backend.IsCoverAllButtonVisible;
                }
                return parent == null || parent.IsCoverAllButtonVisible;
            }
            set
            {
                backend.IsCoverAllButtonVisible = value;
                backend.IsCoverAllButtonVisibleHasValue = true;
            }
        }

        public virtual bool IsCoverSelectedButtonVisible
        {
            get
            {
                if (backend.IsCoverSelectedButtonVisibleHasValue)
                {
                    return backend.IsCoverSelectedButtonVisible;
                }
                return parent == null || parent.IsCoverSelectedButtonVisible;
            }
            set
            {
                backend.IsCoverSelectedButtonVisible = value;
                backend.IsCoverSelectedButtonVisibleHasValue = true;
            }
        }
        public virtual bool IsCoverLongsButtonVisible
        {
            get
            {
                if (backend.IsCoverLongsButtonVisibleHasValue)
                {
                    return backend.IsCoverLongsButtonVisible;
                }
                return parent == null || parent.IsCoverLongsButtonVisible;
            }
            set
            {
                backend.IsCoverLongsButtonVisible = value;
                backend.IsCoverLongsButtonVisibleHasValue = true;
            }
        }

        public virtual bool IsCoverShortsButtonVisible
        {
            get
            {
                if (backend.IsCoverShortsButtonVisibleHasValue)
                {
                    return backend.IsCoverShortsButtonVisible;
                }
                return parent == null || parent.IsCoverShortsButtonVisible;
            }
            set
            {
                backend.IsCoverShortsButtonVisible = value;
                backend.IsCoverShortsButtonVisibleHasValue = true;
            }
        }

        /// <summary>
        /// Falls back to the parent, then to the same literal the backend uses as its field
        /// default. Assigning stores the value and marks it as set, even when the value is null.
        /// </summary>
        public virtual string DefaultUSCoverDestination
        {
            get
            {
                if (backend.DefaultUSCoverDestinationHasValue)
                {
                    return backend.DefaultUSCoverDestination;
                }
                if (parent != null)
                {
                    return parent.DefaultUSCoverDestination;
                }
                return "SMARTTV";
            }
            set
            {
                backend.DefaultUSCoverDestination = value;
                backend.DefaultUSCoverDestinationHasValue = true;
            }
        }

        /// <summary>
        /// Same resolution as DefaultUSCoverDestination; the view model sends this one for the
        /// USUSDT market.
        /// </summary>
        public virtual string DefaultUSUSDTCoverDestination
        {
            get
            {
                if (backend.DefaultUSUSDTCoverDestinationHasValue)
                {
                    return backend.DefaultUSUSDTCoverDestination;
                }

                if (parent != null)
                {
                    return parent.DefaultUSUSDTCoverDestination;
                }
                return "SMARTTV";
            }
            set
            {
                backend.DefaultUSUSDTCoverDestination = value;
                backend.DefaultUSUSDTCoverDestinationHasValue = true;
            }
        }
        #endregion
    }
}
