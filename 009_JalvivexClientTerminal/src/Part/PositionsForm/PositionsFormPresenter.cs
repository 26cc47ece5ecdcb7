/*
 * Runs a positions window that shows two grids over the same executions, one in AllPositions mode
 * and one in OpenPositions mode. Each grid has its own totals row, and the window also holds a
 * cover-positions panel and a linker control. The constructor builds every child presenter and
 * registers it for disposal. Settings then arrive through settingsApplier, whose ApplySettings
 * callback gives each child its own slice and subscribes to later property changes. The filter
 * string, taken from settings or once from the launch parameters, is pushed to both grids and
 * becomes the caption. A selection in either grid is published as a link, and incoming links
 * select the ticker in both grids.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Utils;
using Jalvivex.ClientApi.Auth;
using Jalvivex.Config.Enums;
using Jalvivex.ClientTerminal.CustomControl.LinkerControl;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Menu;
using Jalvivex.ClientTerminal.Framework.Tickers;
using Jalvivex.ClientTerminal.Part.ManualTradeForm;
using Jalvivex.ClientTerminal.Part.PositionsControl;
using Jalvivex.ClientTerminal.Part.TotalPositionRowControl;
using Jalvivex.ClientApi.Users;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.ClientTerminal.Framework.Menu.Preset;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Part.CoverPositionsPanel;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Data;
using Strings = Jalvivex.ClientTerminal.Framework.Strings;

namespace Jalvivex.ClientTerminal.Part.PositionsForm
{
    [MenuWindow(AllowCreation = true,
        GroupCaption = "T(_Positions)",
        MenuName = "T(_Windows)",
        MenuPosition = 3.0,
        GroupPosition = 6.0,
        PresetInstaller = typeof(PositionsFormPresetInstaller),
        AutomationId = "NewPositionsMenuItem")]
    [SettingsInstallerType(typeof(PositionsFormSettingsInstaller))]
    [Part.Settings.SettingsInterfaceInstallerType(typeof(PositionsFormSettingsInterfaceInstaller))]
    public class PositionsFormPresenter : LinkableWindowPresenterBase<PositionsFormSettings>, IPositionsFormObserver, IMenuWindow
    {
        /// <summary>
        /// Returned as CategoryId, and compared against persistId by
        /// PositionsFormSettingsInstaller.
        /// </summary>
        public const string PositionsCategoryId = "AllPositions";
        public const string PositionsFormPersistentId = "PositionsForm";
        public const string TableModeParameterKey = "TableMode";
        /// <summary>
        /// Equals the name of the Filter settings property, so OnSettingsPropertyChanged also uses
        /// it to compare property names.
        /// </summary>
        public const string FilterParameterKey = "Filter";

        /// <summary>
        /// Fallback identity used as PersistId until settings supply one. The same string seeds
        /// oldPersistId on the first ApplySettings, so the two stay consistent.
        /// </summary>
        private Guid uniqueId = Guid.NewGuid();

        private readonly SimpleSettingsApplier<PositionsFormSettings> settingsApplier;

        private readonly IPositionsFormView view;
        private readonly ILevel1PushProvider level1Provider;
        private readonly ILinkableExecutionQueryService executionQueryService;

        private readonly TotalsRowControlPresenter allTotalsRowControlPresenter;
        private readonly TotalsRowControlPresenter openTotalsRowControlPresenter;
        private readonly PositionsControlPresenter allPositionsControlPresenter;
        private readonly PositionsControlPresenter openPositionsControlPresenter;
        private readonly CoverPositionsPanelPresenter coverPositionsPanelPresenter;

        private readonly LinkerControlPresenter linkerControlPresenter;

        /// <summary>
        /// Holds the mode of the latest BuildInterface call, which is OpenPositions after
        /// construction. It is read only inside BuildInterface.
        /// </summary>
        private PositionsTableMode positionsTableMode;

        /// <summary>
        /// Filter from the launch parameters. The first ApplySettings copies it into the new
        /// settings and then clears it, so it overrides the stored filter exactly once.
        /// </summary>
        private string preSettingsFilter;

        public PositionsFormPresenter(IPositionsFormView view, ILevel1PushProvider level1Provider,
            IExecutionCommandService executionCommandService, ILinkableExecutionQueryService executionQueryService,
            ICurrentUserService currentUserService, IHotkeyManager hotkeyManager, ILinkManager linkManager,
            Common.Utils.IActivator activator, IResetExecutionService resetExecutionService,
            ManualTradeFormService manualTradeFormService, ITradingModeIdentity tradingModeIdentity,
            IParametersProvider<ImmutableTradingParameters> traderParametersProvider,
            INativeAccountIdProvider nativeAccountIdProvider,
            ITickerInfoProvider tickerInfoProvider,
            ExecutionWarmUpService executionWarmUpService, Dictionary<string, object> parameters = null)
            : base(view, parameters, hotkeyManager, tradingModeIdentity)
        {
            this.view = view;
            this.level1Provider = level1Provider;
            this.executionQueryService = executionQueryService;
            // Managers query every account through the wildcard link, and other users are limited
            // to their own login. This is set before the grids are built because both grids use
            // this service.
            executionQueryService.Link = currentUserService.IsManagerOrFailSync() ? "*" : currentUserService.FindLoginSync();

            settingsApplier = new SimpleSettingsApplier<PositionsFormSettings>(ApplySettings);

            var linkerControlView = view.GetLinkerControlView();
            linkerControlPresenter = new LinkerControlPresenter(linkerControlView, linkManager);

            var allPositionsControlView = view.GetAllPositionsControlView();
            var openPositionsControlView = view.GetOpenPositionsControlView();
            // Both grids share level1Provider and executionQueryService. BuildInterface also
            // subscribes to each grid's selection and registers it for disposal, which is why
            // neither grid is added again below.
            BuildInterface(PositionsTableMode.AllPositions, out allPositionsControlPresenter,
                allPositionsControlView, resetExecutionService, traderParametersProvider,
                currentUserService, nativeAccountIdProvider, tickerInfoProvider, executionWarmUpService);
            BuildInterface(PositionsTableMode.OpenPositions, out openPositionsControlPresenter,
                openPositionsControlView, resetExecutionService, traderParametersProvider,
                currentUserService,nativeAccountIdProvider, tickerInfoProvider, executionWarmUpService);

            // Each totals row sums the positions of its own tab.
            allTotalsRowControlPresenter = new TotalsRowControlPresenter(view.GetAllTotalsRowControlView(),
                allPositionsControlView.ViewModel.PositionsView, activator);
            openTotalsRowControlPresenter = new TotalsRowControlPresenter(view.GetOpenTotalsRowControlView(),
                openPositionsControlView.ViewModel.PositionsView, activator);

            // Selected positions are read through a delegate, so the panel gets the selection
            // current at the moment it asks.
            coverPositionsPanelPresenter = new CoverPositionsPanelPresenter(view.GetCoverPositionsView(),
                currentUserService, executionCommandService, () => view.ViewModel.SelectedPositions, manualTradeFormService);

            preSettingsFilter = GetParameter<string>(FilterParameterKey);

            AddDisposablePresenter(coverPositionsPanelPresenter);
            AddDisposablePresenter(linkerControlPresenter);
            AddDisposablePresenter(allTotalsRowControlPresenter);
            AddDisposablePresenter(openTotalsRowControlPresenter);
        }

        /// <summary>
        /// Called by settingsApplier with the previous settings, which are null the first time, and
        /// the incoming ones.
        /// </summary>
        private void ApplySettings(PositionsFormSettings oldSettings, PositionsFormSettings newSettings)
        {
            if (preSettingsFilter != null)
            {
                newSettings.Filter = preSettingsFilter;
                preSettingsFilter = null;
                // The launch filter has now been moved into settings, and ChangeParameters is
                // given null.
                ChangeParameters(null);
            }

            // Example: on the first apply there are no old settings, so oldPersistId is the
            // uniqueId string. If the loaded settings carry another PersistId, the change is
            // raised below.
            var oldPersistId = oldSettings != null ? oldSettings.PersistId : uniqueId.ToString();

            allPositionsControlPresenter.ApplySettings(newSettings.AllPositionsGridSettings);
            openPositionsControlPresenter.ApplySettings(newSettings.OpenPositionsGridSettings);
            coverPositionsPanelPresenter.ApplySettings(newSettings.CoverPositionsPanelSettings);
            allTotalsRowControlPresenter.ApplySettings(newSettings.AllPositionsTotalsRowControlSettings);
            openTotalsRowControlPresenter.ApplySettings(newSettings.OpenPositionsTotalsRowControlSettings);
            linkerControlPresenter.ApplySettings(newSettings);
            view.ApplySettings(newSettings);

            if (newSettings.PersistId != oldPersistId)
            {
                RaisePersistIdChanged(oldPersistId, newSettings.PersistId, PersistIdChangeResponse.None);
            }

            // The subscription moves from the old settings to the new ones. Without the removal,
            // edits to the discarded settings would still reach OnSettingsPropertyChanged.
            if (oldSettings != null)
            {
                oldSettings.PropertyChanged -= OnSettingsPropertyChanged;
            }
            newSettings.PropertyChanged += OnSettingsPropertyChanged;

            // Runs after all children are configured, so the filter and caption reflect the new
            // settings even when no property change fires.
            ProcessSettings();
        }

        private void ProcessSettings()
        {
            PushFilterToControls();
            RaiseCaptionChanged();
        }

        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == FilterParameterKey)
            {
                ProcessSettings();
            }

            // SizeUnits lives at form level and is copied into both totals-row settings, so both
            // rows use the form's unit.
            if (propertyChangedEventArgs.PropertyName == nameof(PositionsFormSettings.SizeUnits))
            {
                settingsApplier.Settings.AllPositionsTotalsRowControlSettings.SizeUnits =
                    settingsApplier.Settings.OpenPositionsTotalsRowControlSettings.SizeUnits =
                        settingsApplier.Settings.SizeUnits;
            }
        }

        private void PushFilterToControls()
        {
            allPositionsControlPresenter.SetFilter(settingsApplier.Settings.Filter);
            openPositionsControlPresenter.SetFilter(settingsApplier.Settings.Filter);
        }

        /// <summary>
        /// Creates one grid presenter for the given mode. It returns the presenter through an out
        /// parameter so the constructor can assign the readonly fields.
        /// </summary>
        private void BuildInterface(PositionsTableMode newPositionsTableMode,
            out PositionsControlPresenter presenter, IPositionsControlView controlview,
            IResetExecutionService resetExecutionService,
            IParametersProvider<ImmutableTradingParameters> traderParametersProvider,
            ICurrentUserService currentUserService, INativeAccountIdProvider nativeAccountIdProvider,
            ITickerInfoProvider tickerInfoProvider,
            ExecutionWarmUpService executionWarmUpService)
        {
            positionsTableMode = newPositionsTableMode;
            presenter = new PositionsControlPresenter(controlview, level1Provider,
                executionQueryService, positionsTableMode, resetExecutionService,
                traderParametersProvider, currentUserService, nativeAccountIdProvider,
                tickerInfoProvider, executionWarmUpService);
            presenter.SelectedPositionChanged += OnPositionsControlPresenterSelectedPositionChanged;
            AddDisposablePresenter(presenter);
        }

        private void OnPositionsControlPresenterSelectedPositionChanged(object sender, SelectedPositionChangedEventArgs e)
        {
            // Publishes the selected ticker and segment from either grid as this window's link.
            RaiseLinkChanged(LinkInfo.CreateFromSegment(e.Ticker, e.SegmentId));
        }

        public void HandleLoaded()
        {
            view.ActivateView();
        }

        protected override void HandleViewDestroyed()
        {
            allPositionsControlPresenter.SelectedPositionChanged -= OnPositionsControlPresenterSelectedPositionChanged;
            openPositionsControlPresenter.SelectedPositionChanged -= OnPositionsControlPresenterSelectedPositionChanged;
            // Settings are still null if the view is destroyed before any ApplySettings call.
            if (settingsApplier.Settings != null)
            {
                settingsApplier.Settings.PropertyChanged -= OnSettingsPropertyChanged;
            }
            base.HandleViewDestroyed();
        }

        public override string Caption
        {
            get
            {
                var filter = settingsApplier.Settings != null ? settingsApplier.Settings.Filter : string.Empty;
                // Example: filter "ABC" gives the caption "ABC", while an empty filter or missing
                // settings give the translated "All".
                return !string.IsNullOrEmpty(filter) ? filter : Strings.T("All");
            }
        }

        private void RaiseCaptionChanged()
        {
            EventUtil.Raise(CaptionChanged, this, new EventArgs());
        }

        public override string WindowType
        {
            get { return Strings.T("Positions"); }
        }

        public override event EventHandler CaptionChanged;

        /// <summary>
        /// Returns no match for any parameters, so no existing instance is reported as equal to a
        /// requested one.
        /// </summary>
        public override bool IsSame(Dictionary<string, object> parameters)
        {
            return false;
        }

        public override object[] Additional
        {
            get { return new object[] { view }; }
        }

        protected override void HandleLinkChanged(PartialLinkInfo changedLinkInfo)
        {
            var linkInfo = LinkDataService.LinkInfo;
            // Any field missing from the partial change is taken from the current link. The
            // segment is converted through the current trading mode, and both grids then get the
            // same ticker selection.
            var ticker = changedLinkInfo.Ticker ?? linkInfo.Ticker;
            var segment = changedLinkInfo.SegmentOrMarket ?? linkInfo.SegmentOrMarket;
            segment = ((MajorMarkets)segment).ToTradingMarket(tradingModeIdentity.TradingMode).ToSegmentOrMarket();

            allPositionsControlPresenter.SetTickerSelection((Guid)segment, ticker);
            openPositionsControlPresenter.SetTickerSelection((Guid)segment, ticker);
        }

        public override LinkInfo GetLink()
        {
            // Only the first selected position defines the link, and an empty selection yields
            // LinkInfo.Empty.
            if (view.ViewModel.SelectedPositions.Count == 0)
            {
                return LinkInfo.Empty;
            }
            var key = view.ViewModel.SelectedPositions[0];
            return LinkInfo.CreateFromSegment(key.Ticker, key.SegmentId);
        }

        public override string PersistId
        {
            // Uses the same uniqueId fallback as ApplySettings, so PersistId and oldPersistId
            // agree before settings exist.
            get { return (this.GetSettings() != null ? this.GetSettings().PersistId : uniqueId.ToString()); }
        }

        public override string CategoryId
        {
            get { return PositionsCategoryId; }
        }

        public override ISettingsApplier<PositionsFormSettings> SettingsApplier
        {
            get { return settingsApplier; }
        }
    }
}
