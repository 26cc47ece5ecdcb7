/*
 * Runs one chart window: builds child presenters for the ticker panel, chart control, linker,
 * chart structure, order entry and order settings, and keeps them in step with one
 * ChartFormSettings object and the window's link (ticker plus segment). A ticker change can arrive
 * from the link manager, from the ticker panel or from the chart control's ticker list. Link
 * changes go through HandleLinkChanged, then ApplyLink, which moves the work onto the UI thread,
 * then ApplyLinkInternal, which updates the children, the settings and the Level1 quote
 * subscription. Until settings are applied, incoming link info is parked in preSettingsLinkInfo,
 * and GetLink and PersistId fall back to it and to a per-instance Guid. ApplySettings then replays
 * the parked link once. Level1 quotes only feed the lot size shown on the chart.
 */
namespace Jalvivex.ClientTerminal.Part.ChartFormSciChart
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading;

    using Framework.Hotkeys;
    using Framework.Linkage;
    using Framework.Linkage.Data;
    using Framework.Linkage.Execution;
    using Framework.Manager;
    using Framework.Manager.Views;
    using Framework.Menu;
    using Framework.Settings;
    using Framework.Settings.Applier;

    using CustomControl.LinkerControl;
    using Part.ChartControlSciChart;
    using Part.ChartControlSciChart.Series;
    using Part.ChartControlSciChart.View.Annotations.UserCreated;
    using Part.Settings;

    using Jalvivex.ClientApi.Auth;
    using Jalvivex.ClientApi.Data;
    using Jalvivex.ClientApi.Data.Events;
    using Jalvivex.ClientApi.Exec;
    using Jalvivex.ClientApi.Exec.State;
    using Jalvivex.ClientApi.Service;
    using Jalvivex.ClientApi.Users;

    using Part.ChartOrderEntryControl;
    using Part.ChartOrderSettingsControl;
    using Part.ChartStructureControl;
    using Part.TickerPanel;
    using Common.Data;
    using Common.Time;
    using Common.Transport.Tcp.Messages.Data;
    using Common.Transport.Tcp.Messages.Data.Base;
    using Common.Utils;
    using Part.ChartControlSciChart.Settings.Mgmt;
    using Risks.TraderState;
    using Framework;

    using NLog;
    using Framework.Enums;
    using Framework.Settings.Library;
    using Strings = Jalvivex.ClientTerminal.Framework.Strings;

    [MenuWindow(GroupCaption = "T(_Chart)", MenuName = "T(_Windows)", AllowCreation = true, AllowHistory = true, MenuPosition = 3.0, GroupPosition = 1.0, AutomationId = "NewChartMenuItem")]
    [SettingsInstallerType(typeof(ChartFormSettingsInstaller))]
    [SettingsInterfaceInstallerType(typeof(ChartFormSettingsInterfaceInstaller))]
    public sealed class ChartFormPresenter : LinkableWindowPresenterBase<ChartFormSettings>, IMenuWindow
    {
        /// <summary>
        /// The settings installer compares the requested persist id against this value.
        /// </summary>
        public const string ChartCategoryId = "Charts2";
                
        /// <summary>
        /// Key of the creation parameter that carries the ticker; it is read both in the
        /// constructor and in IsSame.
        /// </summary>
        public const string TickerParameterKey = "Ticker";

        /// <summary>
        /// Shared by all instances and only incremented atomically, so each presenter gets a
        /// distinct serial; for example, the third chart created gets 3.
        /// </summary>
        private static int nextSerial;
        /// <summary>
        /// Calls ApplySettings with the old and new settings; a null Settings on it marks the state
        /// in which no settings have been applied yet, which several members check.
        /// </summary>
        private readonly SimpleSettingsApplier<ChartFormSettings> settingsApplier;

        private readonly IChartFormView view;
        private readonly ChartFormModel model;

        private readonly IDataService dataService;
        private readonly ChartOrderEntryPresenter chartOrderPresenter;
        private readonly TickerPanelPresenter tickerPanelPresenter;
        private readonly ChartControlPresenter chartControlPresenter;
        private readonly LinkerControlPresenter linkerControlPresenter;
        private readonly ChartStructureControlPresenter chartStructureControlPresenter;
        private readonly ChartOrderSettingsPresenter chartOrderSettingsPresenter;

        /// <summary>
        /// Used only in the caption of a chart with no tickers, for example "Undefined 3".
        /// </summary>
        private readonly int serial = Interlocked.Increment(ref nextSerial);

        private bool tickerIsSet;

        /// <summary>
        /// Serves as PersistId while no settings exist, and as the old persist id when the first
        /// settings arrive.
        /// </summary>
        private Guid uniqueId = Guid.NewGuid();

        /// <summary>
        /// Link info that arrived before settings; ApplySettings merges it once and then clears it.
        /// </summary>
        private PartialLinkInfo preSettingsLinkInfo;

        [SuppressMessage("ReSharper", "CSharpWarnings::CS4014")]
        [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
        public ChartFormPresenter(
            IChartFormView view,
            ChartFormModel model,
            IDataService dataService,
            ISymbolsService symbolsService,
            ISeriesProvider seriesProvider,
            IAnnotationProvider annotationProvider,
            IHotkeyManager hotkeyManager,
            ILinkManager linkManager,
            ITimeService timeService,
            IGenericTraderStateProvider<IClientTraderState> segmentTraderStateProvider,
            ILinkableExecutionQueryService executionQueryService,
            IExecutionServiceRouter executionServiceRouter,
            ICurrentUserService currentUserService,
            ITradeStateProvider tradeStateProvider,
            IDestinationsProvider destinationsProvider,
            ITradingModeIdentity tradingModeIdentity,
            IToutService toutService,
            ExecutionWarmUpService executionWarmUpService,
            SendOrderMetricsSender sendOrderMetricsSender,
            Dictionary<string, object> parameters = null)
            : base(view, parameters, hotkeyManager, tradingModeIdentity)
        {
            this.view = view;
            this.model = model;
            this.dataService = dataService;
            this.settingsApplier = new SimpleSettingsApplier<ChartFormSettings>(this.ApplySettings);

            view.Attach(model);

            this.tickerPanelPresenter = new TickerPanelPresenter(view.TickerPanelView);
            // A ticker typed in the panel is raised to the link mechanism through RaiseLinkChanged
            // rather than applied directly here.
            this.tickerPanelPresenter.TickerChanged += this.OnTickerPanelPresenterTickerChanged;

            // Detached again in RaisePresenterDisposing; the handler reacts only to errors for the
            // linked ticker.
            this.dataService.SubscriptionError += this.OnDataServiceSubscriptionError;

            var linkerView = view.GetLinkerControlView();
            this.linkerControlPresenter = new LinkerControlPresenter(linkerView, linkManager);

            this.chartControlPresenter = new ChartControlPresenter(
                seriesProvider,
                annotationProvider,
                view.ChartControlView,
                view.ChartControlView,
                symbolsService,
                timeService,
                toutService);

            this.view.TopUpAccount += this.OnViewTopUpAccount;

            // ControlSettingsManager is read from chartControlPresenter, so this subscription has
            // to come after that presenter is constructed.
            this.ControlSettingsManager.PropertyChanged += this.OnChartControlSettingsManagerPropertyChanged;

            this.chartStructureControlPresenter = new ChartStructureControlPresenter(
                view.ChartStructureControlView,
                this.ControlSettingsManager);

            // Create order entry presenter
            this.chartOrderPresenter = new ChartOrderEntryPresenter(
                       view.ChartOrderEntryView,
                       dataService,
                       executionQueryService,
                       executionServiceRouter,
                       currentUserService,
                       tradeStateProvider,
                       segmentTraderStateProvider,
                       destinationsProvider,
                       tradingModeIdentity,
                       executionWarmUpService,
                       sendOrderMetricsSender);

            // The query service's Link is set to the current user's login right after the order
            // entry presenter has been built with that same service.
            executionQueryService.Link = currentUserService.GetLoginOrFailSync();

            // Create order settings presenter
            this.chartOrderSettingsPresenter = new ChartOrderSettingsPresenter(
                view.ChartOrderSettingsView);

            // Registered with the base class, so these children are disposed together with this
            // presenter.
            this.AddDisposablePresenter(this.tickerPanelPresenter);
            this.AddDisposablePresenter(this.chartControlPresenter);
            this.AddDisposablePresenter(this.chartStructureControlPresenter);
            this.AddDisposablePresenter(this.linkerControlPresenter);
            this.AddDisposablePresenter(this.chartOrderPresenter);
            this.AddDisposablePresenter(this.chartOrderSettingsPresenter);

            // A ticker passed on creation goes through the link handler; settings usually do
            // not exist yet, so it is parked in preSettingsLinkInfo.
            var parameterTicker = this.GetParameter<string>(TickerParameterKey);
            if (!string.IsNullOrWhiteSpace(parameterTicker))
            {
                // At construction time settings are normally null, so HandleLinkChanged only parks
                // this ticker; ApplySettings applies it later.
                this.HandleLinkChanged(new PartialLinkInfo(parameterTicker));
            }
        }

        /// <summary>
        /// Removes the Level1 subscription for the ticker stored in the settings, which is the
        /// ticker that ApplyLinkInternal last subscribed, then detaches the service and view
        /// handlers before the base disposal runs.
        /// </summary>
        protected override void RaisePresenterDisposing(object sender)
        {
            // Each step is null-conditional because settings or their chart section may never have
            // been applied.
            if (this.settingsApplier?.Settings?.ChartSettings?.Ticker != null)
            {
                this.dataService.UnsubscribeLevel1Quote(this.settingsApplier.Settings.ChartSettings.Ticker, this.OnLevel1Quote);
            }

            dataService.SubscriptionError -= this.OnDataServiceSubscriptionError;
            this.view.TopUpAccount -= this.OnViewTopUpAccount;

            base.RaisePresenterDisposing(sender);
        }

        /// <summary>
        /// The quote's lot size replaces the 1.0 set by ApplyLinkInternal only for markets that
        /// MarketsUtils reports as lot-size convertible; other quotes change nothing.
        /// </summary>
        private void OnLevel1Quote(object sender, Level1QuoteEventArgs level1QuoteEventArgs)
        {
            if (MarketsUtils.IsLotSizeConvertable(level1QuoteEventArgs.Level1Quote.Market))
            {
                this.chartControlPresenter.View.ViewModel.LotSize = level1QuoteEventArgs.Level1Quote.LotSize;
            }
        }

        private void OnViewTopUpAccount(object sender, EventArgs e)
        {
            // ToutService may be null, in which case the click does nothing.
            this.chartControlPresenter.ToutService?.TopUpAccount();
        }

        [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
        private void ApplySettings(ChartFormSettings oldSettings, ChartFormSettings newSettings)
        {
            // On the first apply, oldSettings is null, so the Guid counts as the old id; when the
            // new PersistId differs, PersistIdChanged is raised with that Guid as the old id.
            var oldPersistId = oldSettings != null ? oldSettings.PersistId : this.uniqueId.ToString();

            // Each child receives only its own section of the settings; the form and linker
            // presenters and the order settings presenter take the whole object.
            this.view.ApplySettings(newSettings);
            this.chartControlPresenter.ApplySettings(newSettings.ChartSettings);
            this.linkerControlPresenter.ApplySettings(newSettings);
            this.chartStructureControlPresenter.ApplySettings(newSettings.ChartSettings);
            this.chartOrderPresenter.ApplySettings(newSettings.ChartOrderEntrySettings);
            this.chartOrderSettingsPresenter.ApplySettings(newSettings);

            this.model.ApplySettings(newSettings);

            if (newSettings.PersistId != oldPersistId)
            {
                this.RaisePersistIdChanged(oldPersistId, newSettings.PersistId, PersistIdChangeResponse.None);
            }

            // The parked link is merged onto the link built from the new settings' ticker and
            // segment. It is then cleared so that it is replayed only once.
            if (this.preSettingsLinkInfo != null)
            {
                this.ApplyLink(this.GetLink().GetMergedInfo(this.preSettingsLinkInfo));
                this.preSettingsLinkInfo = null;
            }
            else
            {
                // With nothing parked, the stored link is reapplied, so the children and the quote
                // subscription follow the ticker saved in the settings.
                this.ApplyLink(this.GetLink());
            }
        }

        [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
        protected override void OnFirstTimeFocused()
        {
            // Focuses the ticker input through the view's Invoke the first time the window gets
            // focus.
            this.view.Invoke(new Action(() => this.tickerPanelPresenter.FocusTickerInput()), 10000);
        }

        public string CurrentTicker => this.tickerPanelPresenter.CurrentTicker;

        private void OnTickerPanelPresenterTickerChanged(string ticker)
        {
            this.RaiseLinkChanged(ticker);
        }

        #region Data service

        private void OnDataServiceSubscriptionError(SubscriptionErrorEventArgs args)
        {
            // Only L1 errors for the currently linked ticker are shown, overriding the ticker
            // panel's error display; errors for other tickers or data types are ignored.
            if (args.Ticker == this.LinkDataService.LinkInfo.Ticker && args.DataType == DataTypes.L1)
            {
                this.tickerPanelPresenter.OverrideErrors(args.GetMessage(), ErrorLevel.Error);
            }
        }

        #endregion

        /// <summary>
        /// The settings manager belongs to the chart control presenter; this form reads and writes
        /// Ticker and Tickers through it.
        /// </summary>
        private IChartControlSettingsManager ControlSettingsManager => this.chartControlPresenter.SettingsManager;

        /// <summary>
        /// Before settings exist, the latest change replaces any earlier parked one and nothing is
        /// applied or raised. Afterwards, the partial change is merged with the current link by
        /// GetMergedInfo, applied locally, and raised so other linked windows receive it.
        /// </summary>
        protected override void HandleLinkChanged(PartialLinkInfo changedLinkInfo)
        {
            if (this.settingsApplier.Settings == null)
            {
                this.preSettingsLinkInfo = changedLinkInfo;
                this.tickerIsSet = true;
                return;
            }

            var capturedLinkInfo = this.GetLink().GetMergedInfo(changedLinkInfo);

            this.ApplyLink(capturedLinkInfo);
            this.RaiseLinkChanged(capturedLinkInfo);
        }

        private void ApplyLink(LinkInfo newLinkInfo)
        {
            // Marshals the call to the UI thread only when a handle exists and the caller is off
            // that thread; otherwise it runs on the calling thread.
            if (this.IsHandleCreated && this.InvokeRequired)
            {
                this.Invoke(new Action<LinkInfo>(this.ApplyLinkInternal), 10000, newLinkInfo);
            }
            else
            {
                this.ApplyLinkInternal(newLinkInfo);
            }
        }

        private void ApplyLinkInternal(LinkInfo newLinkInfo)
        {
            // A null or empty ticker leaves everything unchanged.
            if (!string.IsNullOrEmpty(newLinkInfo.Ticker))
            {
                if (!this.tickerIsSet)
                {
                    this.tickerIsSet = true;
                }

                this.ControlSettingsManager.Ticker = newLinkInfo.Ticker;
                // The lot size is reset to 1.0 for the new ticker until a Level1 quote for a
                // lot-size-convertible market sets the real value.
                this.chartControlPresenter.View.ViewModel.LotSize = 1.0;
                this.tickerPanelPresenter.SetTicker(newLinkInfo.Ticker);
                this.chartOrderPresenter.SetLink(newLinkInfo);
                // The segment is taken from the link for the current trading mode, and is stored
                // next to the ticker so GetLink can rebuild the link.
                var segmentId = newLinkInfo.GetSegmentId(this.tradingModeIdentity.TradingMode);

                if (this.settingsApplier.Settings != null)
                {
                    // The old ticker is unsubscribed before it is overwritten, because disposal
                    // only unsubscribes the ticker currently stored; switching from AAA to BBB
                    // unsubscribes AAA and then subscribes BBB.
                    if (this.settingsApplier.Settings.ChartSettings.Ticker != null)
                    {
                        this.dataService.UnsubscribeLevel1Quote(this.settingsApplier.Settings.ChartSettings.Ticker, this.OnLevel1Quote);
                    }

                    this.settingsApplier.Settings.ChartSettings.Ticker = newLinkInfo.Ticker;
                    this.settingsApplier.Settings.ChartSettings.SegmentId = segmentId;

                    if (this.settingsApplier.Settings.ChartSettings.Ticker != null)
                    {
                        try
                        {
                            // If subscribing throws DataSubscriptionError, the handler is
                            // unsubscribed for the same ticker and the exception is not rethrown,
                            // so the ticker switch still completes.
                            this.dataService.SubscribeLevel1Quote(this.settingsApplier.Settings.ChartSettings.Ticker, this.OnLevel1Quote);
                        }
                        catch (DataSubscriptionError)
                        {
                            this.dataService.UnsubscribeLevel1Quote(this.settingsApplier.Settings.ChartSettings.Ticker, this.OnLevel1Quote);
                        }
                    }

                    // All three lot display flags are set together, from the market derived from
                    // the ticker symbol.
                    if (MarketsUtils.IsLotSizeConvertable(SymbolUtils.GetMarket(newLinkInfo.Ticker)))
                    {
                        this.settingsApplier.Settings.ChartSettings.ShowSizeInLots = true;
                        this.settingsApplier.Settings.ChartSettings.ShowFractionalLots = true;
                        this.settingsApplier.Settings.ChartSettings.ShowLotPrice = true;
                    }
                    else
                    {
                        this.settingsApplier.Settings.ChartSettings.ShowSizeInLots = false;
                        this.settingsApplier.Settings.ChartSettings.ShowFractionalLots = false;
                        this.settingsApplier.Settings.ChartSettings.ShowLotPrice = false;
                    }
                }
            }
        }

        private void OnChartControlSettingsManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // When the ticker list changes, the caption is refreshed. Only a list of exactly one
            // ticker that differs from the stored ticker is raised as a link change; two or more
            // tickers raise nothing.
            if (e.PropertyName == Property.NameOf(() => this.ControlSettingsManager.Tickers))
            {
                this.OnCaptionChanged();

                var tickers = new List<string>(this.ControlSettingsManager.Tickers);

                if (tickers.Count == 1 && tickers[0] != this.settingsApplier.Settings.ChartSettings.Ticker)
                {
                    this.RaiseLinkChanged(tickers[0]);
                }
            }
            else if (e.PropertyName == Property.NameOf(() => this.ControlSettingsManager.Interval))
            {
                // The interval is part of the caption, so an interval change only refreshes the
                // caption.
                this.OnCaptionChanged();
            }
        }

        #region IChartFormPresenter implementation

        /// <summary>
        /// Returns true only when the ticker parameter is not blank and the chart shows exactly one
        /// ticker equal to it by string Equals; a chart with several tickers never matches.
        /// </summary>
        public override bool IsSame(Dictionary<string, object> parameters)
        {
            var ticker = ManagedPresenterBase.GetParameter<string>(TickerParameterKey, null, parameters);

            return !string.IsNullOrWhiteSpace(ticker) && this.ControlSettingsManager.Tickers != null && this.ControlSettingsManager.Tickers.Count() == 1 && ticker.Equals(this.ControlSettingsManager.Tickers.First());
        }

        public override object[] Additional => new object[] { this.view, this.model };

        public override string Caption
        {
            get
            {
                // For example, tickers AAA and BBB give "AAA, BBB (" plus the interval's display
                // name plus ")", while an empty or null list gives "Undefined" followed by the
                // serial.
                if (this.ControlSettingsManager.Tickers == null || !this.ControlSettingsManager.Tickers.Any())
                {
                    return "Undefined " + this.serial;
                }

                return string.Join(", ", this.ControlSettingsManager.Tickers) + " (" + DisplayNameHelper.GetEnumValueDisplayName(this.ControlSettingsManager.Interval) + ")";
            }
        }

        public override string WindowType => Strings.T("Chart");

        public override event EventHandler CaptionChanged;
        private void OnCaptionChanged()
        {
            this.CaptionChanged?.Invoke(this, EventArgs.Empty);
        }

        public override LinkInfo GetLink()
        {
            // Before settings exist, the link is the empty link merged with any parked info;
            // afterwards it is rebuilt from the ticker and segment stored in the chart settings.
            return this.settingsApplier.Settings == null
                ? LinkInfo.Empty.GetMergedInfo(this.preSettingsLinkInfo ?? LinkInfo.Empty)
                : LinkInfo.CreateFromSegment(this.settingsApplier.Settings.ChartSettings.Ticker, this.settingsApplier.Settings.ChartSettings.SegmentId);
        }

        /// <summary>
        /// Changes from the Guid to the settings' id once settings arrive; ApplySettings reports
        /// that change through PersistIdChanged.
        /// </summary>
        public override string PersistId => this.settingsApplier.Settings == null
                ? this.uniqueId.ToString()
                : this.settingsApplier.Settings.PersistId;

        public override string CategoryId => ChartCategoryId;

        public override ISettingsApplier<ChartFormSettings> SettingsApplier => this.settingsApplier;

        #endregion
    }
}
