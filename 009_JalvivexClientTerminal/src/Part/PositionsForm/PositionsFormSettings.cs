/*
 * Presents positions-window settings as a layered view over a backend. Each scalar property
 * returns the backend value when its HasValue flag is set, otherwise the parent's value, otherwise
 * a fixed default. Setters write to the backend and raise the flag, so a value that has been set
 * stops inheriting. The constructor wraps child settings for both grids, both totals rows and the
 * cover panel as rollback proxies. Setting Parent links each child to the parent's matching child,
 * so the whole tree inherits together.
 */
using System;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.CoverPositionsPanel;
using Jalvivex.ClientTerminal.Part.PositionsControl;
using Jalvivex.ClientTerminal.Part.TotalPositionRowControl;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.PositionsForm
{
    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class PositionsFormSettings : LinkableWindowPresenterSettings, IPositionsFormSettingsFrontend
    {
        /// <summary>
        /// Holds this level's own values and their HasValue flags, which the scalar properties
        /// below read and write.
        /// </summary>
        private readonly PositionsFormSettingsBackend backend;
        /// <summary>
        /// Typed copy of Parent, assigned only by the Parent setter. While it is null, unset scalar
        /// properties go straight to their defaults.
        /// </summary>
        private IPositionsFormSettingsFrontend parent;
        private IPositionsControlSettingsFrontend allPositionsGridSettings;
        private IPositionsControlSettingsFrontend openPositionsGridSettings;
        private ITotalPositionRowControlSettingsFrontend allPositionsTotalsRowControlSettings;
        private ITotalPositionRowControlSettingsFrontend openPositionsTotalsRowControlSettings;
        private ICoverPositionsPanelSettingsFrontend coverPositionsPanelSettings;

        /// <summary>
        /// Each child settings object is wrapped only when the backend holds the matching backend
        /// type; otherwise the field stays null and the Parent setter below skips it.
        /// </summary>
        public PositionsFormSettings(PositionsFormSettingsBackend backend)
            : base(backend)
        {
            this.backend = backend;

            // A child is wrapped only when the backend holds the matching backend type. Otherwise
            // its field stays null, and the Parent setter skips it.
            if (backend.AllPositionsGridSettings is PositionsControlSettingsBackend)
            {
                allPositionsGridSettings = InpcRollbackProxyCreator.Instance.Create<PositionsControlSettings>(backend.AllPositionsGridSettings);
                NotifyPropertyChanged(() => AllPositionsGridSettings);
            }

            if (backend.OpenPositionsGridSettings is PositionsControlSettingsBackend)
            {
                openPositionsGridSettings = InpcRollbackProxyCreator.Instance.Create<PositionsControlSettings>(backend.OpenPositionsGridSettings);
                NotifyPropertyChanged(() => OpenPositionsGridSettings);
            }

            if (backend.AllPositionsTotalsRowControlSettings is TotalPositionRowControlSettingsBackend)
            {
                allPositionsTotalsRowControlSettings = InpcRollbackProxyCreator.Instance.Create<TotalPositionRowControlSettings>(backend.AllPositionsTotalsRowControlSettings);
                NotifyPropertyChanged(() => AllPositionsTotalsRowControlSettings);
            }

            if (backend.OpenPositionsTotalsRowControlSettings is TotalPositionRowControlSettingsBackend)
            {
                openPositionsTotalsRowControlSettings = InpcRollbackProxyCreator.Instance.Create<TotalPositionRowControlSettings>(backend.OpenPositionsTotalsRowControlSettings);
                NotifyPropertyChanged(() => OpenPositionsTotalsRowControlSettings);
            }

            if (backend.CoverPositionsPanelSettings is CoverPositionsPanelSettingsBackend)
            {
                coverPositionsPanelSettings = InpcRollbackProxyCreator.Instance.Create<CoverPositionsPanelSettings>(backend.CoverPositionsPanelSettings);
                NotifyPropertyChanged(() => CoverPositionsPanelSettings);
            }
        }

        public override Framework.Settings.ISettings Parent
        {
            get { return base.Parent; }
            set
            {
                // Parents of any other type are rejected before any state changes, because the
                // wiring below reads the frontend's child settings.
                if (!(value is IPositionsFormSettingsFrontend))
                {
                    throw new InvalidOperationException("Parent for " + GetType().Name + " must implement IPositionsFormSettingsFrontend interface.");
                }

                base.Parent = value;
                parent = value as IPositionsFormSettingsFrontend;

                // Each present child inherits from the parent's matching child. For example, the
                // open-positions grid settings inherit from the parent's open-positions grid
                // settings.
                if (AllPositionsGridSettings != null) AllPositionsGridSettings.Parent = parent.AllPositionsGridSettings;
                if (OpenPositionsGridSettings != null) OpenPositionsGridSettings.Parent = parent.OpenPositionsGridSettings;
                if (AllPositionsTotalsRowControlSettings != null) AllPositionsTotalsRowControlSettings.Parent = parent.AllPositionsTotalsRowControlSettings;
                if (OpenPositionsTotalsRowControlSettings != null) OpenPositionsTotalsRowControlSettings.Parent = parent.OpenPositionsTotalsRowControlSettings;
                if (CoverPositionsPanelSettings != null) CoverPositionsPanelSettings.Parent = parent.CoverPositionsPanelSettings;
            }
        }

        public virtual IPositionsControlSettingsFrontend AllPositionsGridSettings
        {
            get { return allPositionsGridSettings; }
            set { allPositionsGridSettings = value; }
        }

        public virtual IPositionsControlSettingsFrontend OpenPositionsGridSettings
        {
            get { return openPositionsGridSettings; }
            set { openPositionsGridSettings = value; }
        }

        public virtual ITotalPositionRowControlSettingsFrontend AllPositionsTotalsRowControlSettings
        {
            get { return allPositionsTotalsRowControlSettings; }
            set { allPositionsTotalsRowControlSettings = value; }
        }

        public virtual ITotalPositionRowControlSettingsFrontend OpenPositionsTotalsRowControlSettings
        {
            get { return openPositionsTotalsRowControlSettings; }
            set { openPositionsTotalsRowControlSettings = value; }
        }

        public virtual ICoverPositionsPanelSettingsFrontend CoverPositionsPanelSettings
        {
            get { return coverPositionsPanelSettings; }
            set { coverPositionsPanelSettings = value; }
        }

        public virtual PositionsTabType OpenTab
        {
            get
            {
                // Example: with no own value and no parent, OpenTab is AllPositions. After a set,
                // the backend value wins even over the parent.
                if (backend.OpenTabHasValue)
                {
                    return backend.OpenTab;
                }

                if (parent != null)
                {
                    return parent.OpenTab;
                }

                return PositionsTabType.AllPositions;
            }
            set
            {
                backend.OpenTab = value;
                // The flag marks the value as explicitly set. Without the flag, the stored value
                // would be ignored in favour of the parent or default.
                backend.OpenTabHasValue = true;
            }
        }

        public virtual SizeUnits SizeUnits
        {
            get
            {
                if (backend.SizeUnitsHasValue)
                {
                    return backend.SizeUnits;
                }

                if (parent != null)
                {
                    return parent.SizeUnits;
                }

                // Sizes default to shares when neither this level nor any parent sets a unit.
                return SizeUnits.Shares;
            }
            set
            {
                backend.SizeUnits = value;
                backend.SizeUnitsHasValue = true;
            }
        }

        public virtual string Filter
        {
            get
            {
                if (backend.FilterHasValue)
                {
                    return backend.Filter;
                }

                if (parent != null)
                {
                    return parent.Filter;
                }

                // The empty default makes the presenter's caption fall back to "All".
                return string.Empty;
            }
            set
            {
                backend.Filter = value;
                backend.FilterHasValue = true;
            }
        }

        public virtual bool ShowFilter
        {
            get
            {
                if (backend.ShowFilterHasValue)
                {
                    return backend.ShowFilter;
                }

                // When there is no own value and no parent, the filter is hidden.
                return parent != null ? parent.ShowFilter : false;
            }
            set
            {
                backend.ShowFilter = value;
                backend.ShowFilterHasValue = true;
            }
        }
    }
}
