/*
 * Keeps a positions window's tab, filter text and filter visibility in two-way sync with a
 * PositionsFormSettings object, and exposes column settings for the current tab. ApplySettings
 * attaches the settings, subscribes to their changes and pushes stored values into the view model.
 * Later local changes are written back, and changes from the settings flow in through
 * OnSavedSettingsPropertyChanged. Before ApplySettings runs, savedSettings is null, so local
 * changes are not stored. UpdateGridSettings is called through uiResolver, a UI-context resolver
 * that the constructor sets up. The column lists are wrapped in async proxies bound to the UI
 * dispatcher.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.ComponentModel;
using Castle.Core;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Framework.Settings.Utils.Segmenting;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.PositionsControl;
using Jalvivex.Common.Utils;
using NLog;
using Strings = Jalvivex.ClientTerminal.Framework.Strings;

#endregion

namespace Jalvivex.ClientTerminal.Part.PositionsForm
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class PositionsFormViewModel : AutoNotifyBaseClass, IPositionsFormViewModelBackground, IPositionsFormViewModelUI
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly IDispatcherProvider dispatcherProvider;
        /// <summary>
        /// Null until ApplySettings runs; the change handlers below check it before writing back.
        /// </summary>
        private PositionsFormSettings savedSettings;

        #region Selection

        public IList<PositionKey> SelectedAllPositions { get; set; }
        public IList<PositionKey> SelectedOpenPositions { get; set; }

        /// <summary>
        /// Picks the selection list that matches the current tab. For any other tab value it logs
        /// an error and returns a new empty list, so changes made to that result go nowhere.
        /// </summary>
        public IList<PositionKey> SelectedPositions
        {
            get
            {
                switch (SelectedTab)
                {
                    case PositionsTabType.AllPositions:
                        return SelectedAllPositions;
                    case PositionsTabType.OpenPositions:
                        return SelectedOpenPositions;
                    default:
                        logger.Error("Can't define selected symbols list");
                        return new List<PositionKey>();
                }
            }
        }

        #endregion

        #region Interface

        /// <summary>
        /// Unsubscribing from the previous settings first keeps a replaced object from driving this
        /// view model. The tab is synced before Filter and ShowFilter are copied in. Their setters
        /// write the same values straight back, and the grid settings are then rebuilt for the
        /// final tab.
        /// </summary>
        public void ApplySettings(PositionsFormSettings settings)
        {
            if (savedSettings != null)
            {
                savedSettings.PropertyChanged -= OnSavedSettingsPropertyChanged;
            }
            savedSettings = settings;
            savedSettings.PropertyChanged += OnSavedSettingsPropertyChanged;
            UpdateTab();
            Filter = savedSettings.Filter;
            ShowFilter = savedSettings.ShowFilter;
            uiResolver.UpdateGridSettings();
        }

        /// <summary>
        /// The equality check ends the round trip. Setting SelectedTabIndex writes OpenTab into the
        /// settings, which may raise PropertyChanged. That calls UpdateTab again, which now sees
        /// equal tabs and returns.
        /// </summary>
        public void UpdateTab()
        {
            var openTab = savedSettings.OpenTab;
            if (SelectedTab == openTab) return;
            // The cast relies on the enum's numeric values matching tab positions, so
            // OpenPositions selects the tab at index (int)OpenPositions.
            SelectedTabIndex = (int) openTab;
        }

        #endregion

        #region SelectedTabIndex

        /// <summary>
        /// Derived by casting the index. An index with no matching enum value falls into the
        /// default branches of the switches.
        /// </summary>
        public virtual PositionsTabType SelectedTab => (PositionsTabType) SelectedTabIndex;
        private int selectedTabIndex;
        public int SelectedTabIndex
        {
            get { return selectedTabIndex; }
            set
            {
                // No equality guard here, so assigning the same index still writes to the settings
                // and raises all three notifications.
                selectedTabIndex = value;
                OnSelectedTabChanged();
            }
        }

        #endregion

        #region ShowFilter

        private bool showFilter;

        public virtual bool ShowFilter
        {
            get { return showFilter; }
            set
            {
                showFilter = value;
                OnShowFilterChanged();
            }
        }

        /// <summary>
        /// Unlike OnFilterChanged, which returns silently, this handler logs an error when no
        /// settings are attached.
        /// </summary>
        private void OnShowFilterChanged()
        {
            if (savedSettings == null)
            {
                logger.Error("Saved settings can not be null!");
                return;
            }
            savedSettings.ShowFilter = ShowFilter;
        }

        #endregion

        #region Filter

        private string filter;

        public virtual string Filter
        {
            get { return filter; }
            set
            {
                filter = value;
                OnFilterChanged();
            }
        }

        private void OnFilterChanged()
        {
            if (savedSettings == null) return;
            savedSettings.Filter = Filter;
        }

        #endregion

        #region Events

        /// <summary>
        /// Returns before raising any notifications when no settings are attached. Otherwise it
        /// stores the tab, rebuilds the grid proxies for it, and then notifies the bindings that
        /// depend on the tab.
        /// </summary>
        private void OnSelectedTabChanged()
        {
            if (savedSettings == null) return;
            savedSettings.OpenTab = SelectedTab;
            uiResolver.UpdateGridSettings();
            RaisePropertyChanged(() => SelectedTab);
            RaisePropertyChanged(() => SelectedTabIndex);
            RaisePropertyChanged(() => SelectedPositions);
        }

        /// <summary>
        /// Only ShowFilter is copied back, and only when it differs, which stops a write-back loop.
        /// UpdateTab runs for every property name, guarded by its own equality check.
        /// </summary>
        private void OnSavedSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PositionsFormSettings.ShowFilter) && ShowFilter != savedSettings.ShowFilter)
                ShowFilter = savedSettings.ShowFilter;//potential cascade update
            UpdateTab();//potential cascade update
        }

        #endregion

        #region GridSettings

        public IList<DataGridColumnSettings> TotalsSettings => totalsSettings?.SyncedCollection;
        public IList<DataGridColumnSettings> PositionSettings => positionSettings?.SyncedCollection;

        /// <summary>
        /// Rebuilds both proxies from the settings of the open tab. A tab value other than the two
        /// cases keeps the previous proxies but still raises both notifications.
        /// </summary>
        void IPositionsFormViewModelUI.UpdateGridSettings()
        {
            switch (savedSettings.OpenTab)
            {
                case PositionsTabType.AllPositions:
                    positionSettings = GetGridSettings(savedSettings.AllPositionsGridSettings.GridSettings);
                    totalsSettings = GetGridSettings(savedSettings.AllPositionsTotalsRowControlSettings.GridSettings);
                    break;
                case PositionsTabType.OpenPositions:
                    positionSettings = GetGridSettings(savedSettings.OpenPositionsGridSettings.GridSettings);
                    totalsSettings = GetGridSettings(savedSettings.OpenPositionsTotalsRowControlSettings.GridSettings);
                    break;
            }
            RaisePropertyChanged(() => PositionSettings);
            RaisePropertyChanged(() => TotalsSettings);
        }

        /// <summary>
        /// Assumes the frontend is a DataGridSettings; any other type fails the cast.
        /// </summary>
        private ObservableCollectionAsyncProxy<DataGridColumnSettings> GetGridSettings(IDataGridSettingsFrontend frontend)
        {
            var columnSettings = ((DataGridSettings)frontend).ColumnSettings;
            // The proxy wraps the grid's column collection and uses the UI dispatcher passed to
            // the constructor.
            return new ObservableCollectionAsyncProxy<DataGridColumnSettings>(
                    columnSettings, columnSettings, dispatcherProvider);
        }

        #endregion

        #region Ctor / Create

        protected PositionsFormViewModel(
            IContextCheckingInterceptor uiContextChecker,
            IContextCheckingInterceptor backgroundContextChecker,
            IDispatcherProvider uiDispatcher)
        {
            dispatcherProvider = uiDispatcher;
            // Fills uiResolver and backgroundResolver for this instance. The returned handle is
            // disposed in Dispose.
            contextResolverHandle = ContextResolutionUtil.SetupContextResolution
                    <PositionsFormViewModel, IPositionsFormViewModelUI, IPositionsFormViewModelBackground>(uiDispatcher,
                    this, uiContextChecker, backgroundContextChecker, out uiResolver, out backgroundResolver);

            // Starting with empty lists means SelectedPositions returns a list for either tab
            // before the grids report any selection.
            SelectedAllPositions = new List<PositionKey>();
            SelectedOpenPositions = new List<PositionKey>();
        }

        /// <summary>
        /// The class is abstract, so instances come from ContextCheckingProxyCreator, which uses
        /// the same UI and background interfaces as the constructor's setup.
        /// </summary>
        public static PositionsFormViewModel Create(IDispatcherProvider uiDispatcher)
        {
            return ContextCheckingProxyCreator.Instance.Create<PositionsFormViewModel, IPositionsFormViewModelUI, IPositionsFormViewModelBackground>(uiDispatcher);
        }

        #endregion

        #region Disposable

        private readonly IPositionsFormViewModelUI uiResolver;
        private readonly IPositionsFormViewModelBackground backgroundResolver;

        private readonly IDisposable contextResolverHandle;
        private ObservableCollectionAsyncProxy<DataGridColumnSettings> totalsSettings;
        private ObservableCollectionAsyncProxy<DataGridColumnSettings> positionSettings;

        public string Title => Strings.T("Positions");

        /// <summary>
        /// Detaches from the settings first so no handler runs during teardown, then disposes both
        /// column proxies and the context-resolution handle.
        /// </summary>
        public virtual void Dispose()
        {
            if (savedSettings != null)
            {
                savedSettings.PropertyChanged -= OnSavedSettingsPropertyChanged;
            }
            totalsSettings?.Dispose();
            positionSettings?.Dispose();
            contextResolverHandle.Dispose();
        }

        #endregion
    }
}
