/*
 * Presents a Level 2 trading window: the constructor builds child presenters for the ticker panel,
 * order entry, Level 1, bid/ask, position row, info panel and linker on sub-controls taken from
 * the view, and a deferred settings applier that calls ApplySettings and
 * OnSettingsPropertyChanged. A link (ticker plus segment or market) coming from the ticker panel
 * or from HandleLinkChanged is merged into the settings' LinkInfo, and ApplyLink pushes it to the
 * model and the child presenters. A link that arrives before settings exist is held in
 * preSettingsLinkInfo and merged once ApplySettings runs. The book control is swapped by
 * ApplyLevel2Type and rebuilt in NewLevel2ControlReady. GetDefaultQuantity derives an order size
 * from the current position and the lot size.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.ClientApi.Service;
using Jalvivex.ClientTerminal.CustomControl.LinkerControl;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Enums;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Jalvivex.ClientTerminal.Framework.Menu;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Framework.Tickers;
using Jalvivex.ClientTerminal.Part.DynamicLevel2Control;
using Jalvivex.ClientTerminal.Part.HotkeyCommands.Order;
using Jalvivex.ClientTerminal.Part.InfoPanelControl;
using Jalvivex.ClientTerminal.Part.Level1Control;
using Jalvivex.ClientTerminal.Part.Level2.Level1BidAskControl;
using Jalvivex.ClientTerminal.Part.Level2Control;
using Jalvivex.ClientTerminal.Part.PositionRowControl;
using Jalvivex.ClientTerminal.Part.SendOrderControl;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.ClientTerminal.Part.TickerPanel;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Jalvivex.Risks.TraderState;
using Strings = Jalvivex.ClientTerminal.Framework.Strings;

namespace Jalvivex.ClientTerminal.Part.Level2Form
{
    /// <summary>
    /// Window presenter whose settings are Level2FormSettings; it also answers default order
    /// quantities for its own order entry and hotkey contexts.
    /// </summary>
    [MenuWindow(AllowCreation = true, AllowHistory = true,
        GroupCaption = "T(_Level 2)", MenuName = "T(_Windows)", MenuPosition = 3, GroupPosition = 1,
        AutomationId = "NewLevel2MenuItem")]
    [SettingsInstallerType(typeof (Level2FormSettingsInstaller))]
    [SettingsInterfaceInstallerType(typeof (Level2FormSettingsInterfaceInstaller))]
    public sealed class Level2FormPresenter : LinkableWindowPresenterBase<Level2FormSettings>, ILevel2FormObserver, IDefaultQuantityCalculator, IMenuWindow
    {
        /// <summary>
        /// Returned by CategoryId, so every Level 2 window reports the same category.
        /// </summary>
        public const string Level2CategoryId = "AllLevel2";
        /// <summary>
        /// Parameter key read both by the constructor and by IsSame, so a ticker given on creation
        /// also decides window reuse.
        /// </summary>
        public const string TickerParameterKey = "Ticker";
        /// <summary>
        /// Shared by all instances; each new window takes the next value through
        /// Interlocked.Increment, giving the numbers used in the "Undefined N" caption.
        /// </summary>
        private static int nextSerial;
        /// <summary>
        /// View that hosts every child control; the presenter attaches itself to it in the
        /// constructor.
        /// </summary>
        private readonly ILevel2FormView view;
        /// <summary>
        /// Holds the link and the Level 2 type that are actually shown; these can lag behind the
        /// settings until a change is applied.
        /// </summary>
        private readonly Level2FormModel model;
        /// <summary>
        /// Router passed only to the dynamic book presenter and to the order entry presenter.
        /// </summary>
        private readonly IExecutionServiceRouter managerExecutionService;
        private readonly ILinkableExecutionQueryService executionQueryService;
        /// <summary>
        /// Book data source passed to whichever Level 2 presenter NewLevel2ControlReady creates.
        /// </summary>
        private readonly ILevel2Provider level2Provider;
        /// <summary>
        /// Cache read by CalculateRelativeQty to find the instrument's lot size.
        /// </summary>
        private readonly BasicLevel1Cache level1Cache;
        /// <summary>
        /// Kept so the SubscriptionError handler can be detached in RaisePresenterDisposing.
        /// </summary>
        private readonly IDataService dataService;

        /// <summary>
        /// Ticker input; its TickerChanged event is the user's way to start a link change.
        /// </summary>
        private readonly TickerPanelPresenter tickerPanelPresenter;
        /// <summary>
        /// Order entry presenter; SendCurrentOrder, SetQty and the hotkey contexts all delegate to
        /// it.
        /// </summary>
        private readonly SendOrderPresenter sendOrderPresenter;
        private readonly Level1ControlPresenter level1ControlPresenter;

        /// <summary>
        /// Shares the Level 1 presenter's model, so both controls show the same quote.
        /// </summary>
        private readonly Level1BidAskControlPresenter level1BidAskControlPresenter;
        /// <summary>
        /// Info panel presenter; receives the link in ApplyLink and its own settings section in
        /// ApplySettings.
        /// </summary>
        private readonly IInfoPanelControlPresenter infoPanelControlPresenter;
        private readonly LinkerControlPresenter linkerControlPresenter;
        /// <summary>
        /// Position row presenter; unlike the others it also needs the segment id resolved for the
        /// current trading mode.
        /// </summary>
        private readonly PositionRowControlPresenter positionRowControlPresenter;

        /// <summary>
        /// Created last in the constructor; its callbacks only reach this presenter after
        /// StartForwarding in OnLoad, and it is disposed when the view is destroyed.
        /// </summary>
        private readonly ExtendedDeferredSettingsApplier<Level2FormSettings> settingsApplier;
        /// <summary>
        /// Assigned once per instance from the shared counter; for example the third window opened
        /// without a ticker is captioned "Undefined 3".
        /// </summary>
        private readonly int serial = Interlocked.Increment(ref nextSerial);
        /// <summary>
        /// Null until the view reports a control through NewLevel2ControlReady, and set back to
        /// null while ApplyLevel2Type swaps the control type.
        /// </summary>
        private ILevel2Presenter level2Presenter;

        /// <summary>
        /// Link received while settingsApplier.Settings is still null; ApplySettings merges it into
        /// the settings and clears it, and GetLink merges it into the model link in the meantime.
        /// </summary>
        private PartialLinkInfo preSettingsLinkInfo;
        /// <summary>
        /// Fallback persist id used both by PersistId and as the old id in ApplySettings until
        /// settings provide their own.
        /// </summary>
        private Guid uniqueId = Guid.NewGuid();

        /// <param name="parameters">'Ticker' => Должен содержать Value - ticker</param>
        public Level2FormPresenter(
            Level2FormModel model,
            ILevel2FormView view,
            IDataService dataService,
            IExecutionServiceRouter managerExecutionService,
            ICurrentUserService currentUserService,
            ILinkableExecutionQueryService executionQueryService,
            IGenericTraderStateProvider<IClientTraderState> segmentTraderStateProvider,
            ITradingModeIdentity tradingModeIdentity,
            IHotkeyManager hotkeyManager,
            ILevel1PushProvider level1PushProvider,
            ILevel2Provider level2Provider,
            ILinkManager linkManager,
            BasicLevel1Cache level1Cache,
            IActivator activator,
            IDestinationsProvider destinationsProvider,
            IResetExecutionService resetExecutionService,
            ITickerInfoProvider tickerInfoProvider,
            IEasyToBorrowService easyToBorrowService,
            ExecutionWarmUpService executionWarmUpService,
            SendOrderMetricsSender sendOrderMetricsSender,
            Dictionary<string, object> parameters = null) : base(view, parameters, hotkeyManager, tradingModeIdentity)
        {
            // Dependencies needed after construction are kept in fields; the rest are only handed
            // to child presenters below.
            this.model = model;
            this.view = view;
            this.dataService = dataService;
            this.managerExecutionService = managerExecutionService;
            this.executionQueryService = executionQueryService;
            this.level2Provider = level2Provider;
            this.level1Cache = level1Cache;

            // Attached before the child presenters are built, because their controls are fetched
            // from this view.
            view.Attach(this);

            // The second argument is false for this window's ticker panel.
            tickerPanelPresenter = new TickerPanelPresenter(view.GetTickerControl(), false);
            tickerPanelPresenter.TickerChanged += OnTickerPanelPresenterTickerChanged;
            // Detached again in RaisePresenterDisposing, since the data service can outlive this
            // window.
            dataService.SubscriptionError += OnDataServiceSubscriptionError;

            // Order model built from the trading mode identity with 0 as its second argument.
            SendOrderModel sendOrderModel = SendOrderModel.Create(tradingModeIdentity, 0);
            sendOrderPresenter = new SendOrderPresenter(sendOrderModel, view.GetSendOrderControl(),
                managerExecutionService, currentUserService,
                level1PushProvider, dataService, executionQueryService, destinationsProvider, tradingModeIdentity,
                easyToBorrowService, executionWarmUpService, sendOrderMetricsSender);
            // The Level 1 presenter reads link data through LinkDataService rather than through a
            // link passed in by ApplyLink.
            level1ControlPresenter = new Level1ControlPresenter(view.GetLevel1Control(), LinkDataService, activator,
                tickerInfoProvider, easyToBorrowService, currentUserService, tradingModeIdentity);
            level1BidAskControlPresenter = new Level1BidAskControlPresenter(view.GetLevel1BidAskControl());
            positionRowControlPresenter = new PositionRowControlPresenter(view.GetPositionRowControl(),
                                                                          level1PushProvider, executionQueryService,
                                                                          currentUserService,
                                                                          segmentTraderStateProvider, activator,
                                                                          resetExecutionService);
            infoPanelControlPresenter = new InfoPanelControlWpfPresenter(view.GetInfoPanelControl(), level1PushProvider,
                executionQueryService,
                segmentTraderStateProvider,
                resetExecutionService,
                tradingModeIdentity, currentUserService);
            linkerControlPresenter = new LinkerControlPresenter(view.GetLinkerControl(), linkManager);

            // Must follow creation of the Level 1 presenter, whose model is shared here.
            level1BidAskControlPresenter.SetModel(level1ControlPresenter.Model);

            // A ticker passed at creation is stored for ApplySettings to merge: settings do not exist
            // yet, and nothing listens to this window's link changes before it is created.
            string ticker = GetParameter(TickerParameterKey, (string) null);
            // A missing ticker parameter leaves the window unlinked until settings or a link
            // change arrive.
            if (ticker != null)
            {
                preSettingsLinkInfo = new PartialLinkInfo(ticker);
            }

            // Registered presenters are disposed along with this window; the book presenter is
            // added separately once its control exists.
            AddDisposablePresenter(tickerPanelPresenter);
            AddDisposablePresenter(sendOrderPresenter);
            AddDisposablePresenter(level1ControlPresenter);
            AddDisposablePresenter(level1BidAskControlPresenter);
            AddDisposablePresenter(infoPanelControlPresenter);
            AddDisposablePresenter(positionRowControlPresenter);
            AddDisposablePresenter(linkerControlPresenter);

            // ApplySettings receives whole settings objects and OnSettingsPropertyChanged receives
            // single property changes.
            settingsApplier = new ExtendedDeferredSettingsApplier<Level2FormSettings>(ApplySettings,
                OnSettingsPropertyChanged);
        }

        /// <summary>
        /// Focus is requested through the view with a delay argument, so the ticker box gets focus
        /// once the window is able to take it.
        /// </summary>
        protected override void OnFirstTimeFocused()
        {
            // first focus задерживается, пока центральное окно не загрузится
            view.Invoke(new Action(() => tickerPanelPresenter.FocusTickerInput()), 10000);
        }

        /// <summary>
        /// The applier is disposed before the base teardown, so no settings callback reaches
        /// presenters being destroyed.
        /// </summary>
        protected override void HandleViewDestroyed()
        {
            settingsApplier.Dispose();

            base.HandleViewDestroyed();
        }

        /// <summary>
        /// Settings callbacks are forwarded only from load onward, which is why links arriving
        /// earlier are held in preSettingsLinkInfo.
        /// </summary>
        protected override void OnLoad()
        {
            settingsApplier.StartForwarding();

            base.OnLoad();
        }

        /// <summary>
        /// Reports true only when the requested ticker is non-blank and exactly equal,
        /// case-sensitively, to the ticker shown; a window without a ticker never matches.
        /// </summary>
        public override bool IsSame(Dictionary<string, object> parameters)
        {
            string newTicker = GetParameter(TickerParameterKey, (string) null, parameters);
            return !string.IsNullOrWhiteSpace(newTicker) && model.LinkInfo.Ticker != null &&
                   newTicker.Equals(model.LinkInfo.Ticker);
        }

        /// <summary>
        /// A newly typed ticker clears any Level 1 fallback set after a Level 2 subscription limit,
        /// then raises a link change for it.
        /// </summary>
        private void OnTickerPanelPresenterTickerChanged(string newTicker)
        {
            view.ViewModel.ShowL1InsteadOfLevel2 = false;
            ConvertToComplementaryLinkAndRaiseLinkChanged(newTicker);
        }

        private void ConvertToComplementaryLinkAndRaiseLinkChanged(string ticker)
        {
            ConvertToComplementaryLinkAndRaiseLinkChanged(new PartialLinkInfo(ticker));
        }

        private void ConvertToComplementaryLinkAndRaiseLinkChanged(Guid segmentId)
        {
            ConvertToComplementaryLinkAndRaiseLinkChanged(PartialLinkInfo.CreateFromSegment(segmentId));
        }

        /// <summary>
        /// The partial info is raised unchanged; it carries the ticker or the segment, and
        /// receivers merge it into their own link.
        /// </summary>
        private void ConvertToComplementaryLinkAndRaiseLinkChanged(PartialLinkInfo changedLinkInfo)
        {
            PartialLinkInfo fullChangedLinkInfo = changedLinkInfo;

            RaiseLinkChanged(fullChangedLinkInfo);
        }

        /// <summary>
        /// Errors for tickers other than the linked one are ignored, so several windows can share
        /// one data service.
        /// </summary>
        private void OnDataServiceSubscriptionError(SubscriptionErrorEventArgs args)
        {
            if (args.Ticker != LinkDataService.LinkInfo.Ticker)
            {
                return;
            }

            // The error replaces whatever the ticker panel was showing.
            tickerPanelPresenter.OverrideErrors(args.GetMessage(), ErrorLevel.Error);

            // Only a Level 2 subscription limit switches the window to show Level 1 instead; other
            // errors just display their message.
            if (args.DataType == DataTypes.L2 && args is SubscriptionLimitReachedEventArgs)
            {
                view.ViewModel.ShowL1InsteadOfLevel2 = true;
            }
        }

        /// <summary>
        /// Detaches from the data service before the base class raises the disposing notification.
        /// </summary>
        protected override void RaisePresenterDisposing(object sender)
        {
            dataService.SubscriptionError -= OnDataServiceSubscriptionError;
            base.RaisePresenterDisposing(sender);
        }

        public override object[] Additional => new object[] {view};

        /// <summary>
        /// Falls back to "Undefined " plus the window's serial when no ticker is linked, for
        /// example "Undefined 2".
        /// </summary>
        public override string Caption
            =>
                string.IsNullOrEmpty(model.LinkInfo.Ticker)
                    ? "Undefined " + serial
                    : model.LinkInfo.Ticker;

        public override string WindowType => Strings.T("L2");

        public override event EventHandler CaptionChanged;

        /// <summary>
        /// Raised from ApplyLink after the model link changes, since Caption is derived from the
        /// model ticker.
        /// </summary>
        private void RaiseCaptionChanged()
        {
            EventUtil.Raise(CaptionChanged, this, EventArgs.Empty);
        }

        /// <summary>
        /// Same action as clicking the send button on the order entry control.
        /// </summary>
        public void SendCurrentOrder()
        {
            sendOrderPresenter.OnOrderSendButtonClick();
        }

        public bool IsTickerInputFocused => tickerPanelPresenter.TickerInputFocused;

        public void FocusTickerInput(char? appendChar = null)
        {
            tickerPanelPresenter.FocusTickerInput(appendChar);
        }

        public bool IsQtyFocused => sendOrderPresenter.IsQtyFocused;

        /// <summary>
        /// Passes straight through to order entry; the units decide how newQty is interpreted.
        /// </summary>
        public void SetQty(int newQty, SizeUnits units, bool focus = true, bool selectAll = false)
        {
            sendOrderPresenter.SetQty(newQty, units, focus, selectAll);
        }

        /// <summary>
        /// Builds the book presenter that matches model.Type for the control the view has just
        /// loaded; the dynamic and static kinds take their settings from different sections.
        /// </summary>
        public void NewLevel2ControlReady(object viewControl)
        {
            switch (model.Type)
            {
                case Level2Type.Dynamic:
                {
                    DynamicLevel2ControlPresenter dynamicPresenter = new DynamicLevel2ControlPresenter(
                        (IDynamicLevel2ControlView) viewControl,
                        LinkDataService,
                        managerExecutionService,
                        executionQueryService,
                        level2Provider,
                        tradingModeIdentity);
                    level2Presenter = dynamicPresenter;
                    dynamicPresenter.ApplySettings(this.GetSettings().DynamicLevel2Settings);
                    break;
                }

                // Vertical and horizontal share one presenter class, told apart by the boolean
                // argument.
                case Level2Type.Vertical:
                case Level2Type.Horizontal:
                {
                    Level2Presenter staticPresenter = new Level2Presenter((ILevel2View) viewControl, LinkDataService,
                        executionQueryService, level2Provider, tradingModeIdentity, model.Type == Level2Type.Vertical);
                    level2Presenter = staticPresenter;
                    staticPresenter.ApplySettings(this.GetSettings().StaticLevel2Settings);
                    break;
                }

                // Unset has no control, so receiving a control in that state is treated as an
                // error.
                case Level2Type.Unset:
                    throw new InvalidOperationException("No control can be loaded in Unset mode.");

                default:
                    throw new NotImplementedException("Unknown type " + model.Type);
            }

            // Detached again in ApplyLevel2Type before the presenter is destroyed, so clicks never
            // reach a stale book.
            level2Presenter.PriceLevelClicked += OnLevel2PresenterPriceLevelClicked;
            AddDisposablePresenter(level2Presenter);
        }

        /// <summary>
        /// Incoming links without a segment or market keep the one already in the settings; for
        /// example, a ticker-only change keeps the window on its current segment.
        /// </summary>
        protected override void HandleLinkChanged(PartialLinkInfo changedLinkInfo)
        {
            if (changedLinkInfo.SegmentOrMarket == SegmentOrMarket.Empty && settingsApplier.Settings != null)
            {
                changedLinkInfo = new PartialLinkInfo(changedLinkInfo.Ticker, settingsApplier.Settings.LinkInfo.SegmentOrMarket);
            }

            // Before settings exist, the latest link is held and later merged in ApplySettings.
            if (settingsApplier.Settings == null)
            {
                preSettingsLinkInfo = changedLinkInfo;
                return;
            }

            // Merging into the settings' LinkInfo leads to ApplyLink through
            // OnSettingsPropertyChanged when the merged link differs from the model.
            settingsApplier.Settings.LinkInfo = ((LinkInfo) settingsApplier.Settings.LinkInfo).GetMergedInfo(changedLinkInfo);
        }

        /// <summary>
        /// Updates the model first, so the caption, the raised link and the child presenters all
        /// see the new link.
        /// </summary>
        private void ApplyLink(LinkInfo newLinkInfo)
        {
            model.LinkInfo = newLinkInfo;
            RaiseCaptionChanged();
            ConvertToComplementaryLinkAndRaiseLinkChanged(newLinkInfo);

            tickerPanelPresenter.SetTicker(newLinkInfo.Ticker);

            // Resolved for the current trading mode because the position row needs a segment id,
            // not only the link.
            Guid segmentId = newLinkInfo.GetSegmentId(tradingModeIdentity.TradingMode);
            sendOrderPresenter.SetLink(newLinkInfo);
            infoPanelControlPresenter.SetLink(newLinkInfo);
            positionRowControlPresenter.SetLink(newLinkInfo, segmentId);

            // Runs last so formatting follows the ticker that was just applied.
            ChooseFormattingAccordingToTicker();
        }

        /// <summary>
        /// Picks size units and lot display from the ticker's market; the property changes that
        /// follow copy them into each child control's settings.
        /// </summary>
        private void ChooseFormattingAccordingToTicker()
        {
            Level2FormSettings settings = this.GetSettings();
            // Before any settings exist there is nothing to format yet.
            if (settings == null)
            {
                return;
            }

            MajorMarkets market = SymbolUtils.GetMarket(settings.LinkInfo.Ticker);

            settings.SizeUnits = GetSizeUnitsSetting(market);
            // Fractional lots and lot price are switched on or off together, according to whether
            // the market converts lot sizes.
            if (MarketsUtils.IsLotSizeConvertable(market))
            {
                settings.ShowFractionalLots = true;
                settings.ShowLotPrice = true;
            }
            else
            {
                settings.ShowFractionalLots = false;
                settings.ShowLotPrice = false;
            }
        }

        /// <summary>
        /// Only US and the two UTEX markets read a per-market setting; every other market gets
        /// Shares.
        /// </summary>
        private SizeUnits GetSizeUnitsSetting(MajorMarkets market)
        {
            switch (market)
            {
                case MajorMarkets.USMARKET:
                    return this.GetSettings().UsSizeUnits;
                case MajorMarkets.UTEX:
                case MajorMarkets.UTEXUSDT:
                    return this.GetSettings().UtexSizeUnits;
                default:
                    return SizeUnits.Shares;
            }
        }

        /// <summary>
        /// Before settings exist, answers the model link merged with any pending link, so linked
        /// windows already see a ticker passed on creation.
        /// </summary>
        public override LinkInfo GetLink()
        {
            if (settingsApplier.Settings == null)
            {
                return model.LinkInfo.GetMergedInfo(preSettingsLinkInfo ?? LinkInfo.Empty);
            }

            return settingsApplier.Settings.LinkInfo;
        }

        /// <summary>
        /// Falls back to the random id until settings supply their own persist id.
        /// </summary>
        public override string PersistId => this.GetSettings()?.PersistId ?? uniqueId.ToString();

        public override string CategoryId => Level2CategoryId;

        public override ISettingsApplier<Level2FormSettings> SettingsApplier => settingsApplier;

        /// <summary>
        /// Applies a whole settings object: the book type first, then the view and each child
        /// control's section, then the persist id, the link and the shared formatting flags.
        /// </summary>
        public void ApplySettings(Level2FormSettings oldSettings, Level2FormSettings newSettings)
        {
            // With no old settings the random id counts as the old one, so a first load with a
            // stored persist id reports the change.
            string oldPersistId = oldSettings?.PersistId ?? uniqueId.ToString();

            // Switched before the child settings are applied; if the type is unchanged nothing is
            // rebuilt.
            ApplyLevel2Type(newSettings.Type);

            view.ApplySettings(newSettings);
            sendOrderPresenter.ApplySettings(newSettings.SendOrderControlSettings);
            level1ControlPresenter.ApplySettings(newSettings.Level1ControlSettings);
            level1BidAskControlPresenter.ApplySettings(newSettings.StaticLevel2Settings);
            positionRowControlPresenter.ApplySettings(newSettings.PositionRowControlSettings);
            infoPanelControlPresenter.ApplySettings(newSettings.InfoPanelControlSettings);
            linkerControlPresenter.ApplySettings(newSettings);

            if (newSettings.PersistId != oldPersistId)
            {
                RaisePersistIdChanged(oldPersistId, newSettings.PersistId, PersistIdChangeResponse.None);
            }

            // A pending link is merged into the settings instead of applied directly, so it
            // reaches ApplyLink through the LinkInfo property change like any other link.
            if (preSettingsLinkInfo != null)
            {
                settingsApplier.Settings.LinkInfo = ((LinkInfo) settingsApplier.Settings.LinkInfo).GetMergedInfo(preSettingsLinkInfo);
                preSettingsLinkInfo = null;
            }
            else
            {
                ApplyLink(newSettings.LinkInfo);
            }

            // Copies the form-wide size and lot flags into each child section so all controls stay
            // consistent with newSettings.
            OnSizeUnitsSettingChanged(newSettings);
            OnShowFractionalLotsSettingChanged(newSettings);
            OnShowLotPriceSettingChanged(newSettings);
        }

        /// <summary>
        /// LinkInfo and Type changes are handled only when they differ from the model and stop
        /// there; the formatting properties are each checked independently.
        /// </summary>
        private void OnSettingsPropertyChanged(Level2FormSettings settings, string propertyName)
        {
            if (propertyName == nameof(Level2FormSettings.LinkInfo) && model.LinkInfo != settings.LinkInfo)
            {
                ApplyLink(settings.LinkInfo);
                return;
            }

            if (propertyName == nameof(Level2FormSettings.Type) && model.Type != settings.Type)
            {
                ApplyLevel2Type(settings.Type);
                return;
            }

            if (propertyName == nameof(Level2FormSettings.SizeUnits))
            {
                OnSizeUnitsSettingChanged(settings);
            }

            if (propertyName == nameof(Level2FormSettings.ShowFractionalLots))
            {
                OnShowFractionalLotsSettingChanged(settings);
            }

            if (propertyName == nameof(Level2FormSettings.ShowLotPrice))
            {
                OnShowLotPriceSettingChanged(settings);
            }

            // Any per-market size-unit change recomputes formatting, although GetSizeUnitsSetting
            // reads only the US and UTEX entries.
            if (propertyName == nameof(Level2FormSettings.MicexSizeUnits) ||
                propertyName == nameof(Level2FormSettings.RtsSizeUnits) ||
                propertyName == nameof(Level2FormSettings.UsSizeUnits) ||
                propertyName == nameof(Level2FormSettings.HitBtcSizeUnits) ||
                propertyName == nameof(Level2FormSettings.UtexSizeUnits) ||
                propertyName == nameof(Level2FormSettings.UxSizeUnits) ||
                propertyName == nameof(Level2FormSettings.OpraSizeUnits) ||
                propertyName == nameof(Level2FormSettings.CmeSizeUnits) ||
                propertyName == nameof(Level2FormSettings.EurexSizeUnits))
            {
                ChooseFormattingAccordingToTicker();
            }
        }

        /// <summary>
        /// Size units go to the static book, Level 1, position row and info panel sections.
        /// </summary>
        private void OnSizeUnitsSettingChanged(Level2FormSettings settings)
        {
            settings.StaticLevel2Settings.SizeUnits = settings.SizeUnits;
            settings.Level1ControlSettings.SizeUnits = settings.SizeUnits;
            settings.PositionRowControlSettings.SizeUnits = settings.SizeUnits;
            settings.InfoPanelControlSettings.SizeUnits = settings.SizeUnits;
        }

        /// <summary>
        /// Fractional lot display goes to the same four sections as size units.
        /// </summary>
        private void OnShowFractionalLotsSettingChanged(Level2FormSettings settings)
        {
            settings.StaticLevel2Settings.ShowFractionalLots = settings.ShowFractionalLots;
            settings.Level1ControlSettings.ShowFractionalLots = settings.ShowFractionalLots;
            settings.PositionRowControlSettings.ShowFractionalLots = settings.ShowFractionalLots;
            settings.InfoPanelControlSettings.ShowFractionalLots = settings.ShowFractionalLots;
        }

        /// <summary>
        /// Lot price goes to the static book, Level 1, order entry and position row sections; the
        /// static book section is reached through this.GetSettings() rather than through the
        /// argument.
        /// </summary>
        private void OnShowLotPriceSettingChanged(Level2FormSettings settings)
        {
            this.GetSettings().StaticLevel2Settings.ShowLotPrice = settings.ShowLotPrice;
            settings.Level1ControlSettings.ShowLotPrice = settings.ShowLotPrice;
            settings.SendOrderControlSettings.ShowLotPrice = settings.ShowLotPrice;
            settings.PositionRowControlSettings.ShowLotPrice = settings.ShowLotPrice;
        }

        /// <summary>
        /// Asking for the type already shown does nothing, so repeated settings do not rebuild the
        /// control.
        /// </summary>
        private void ApplyLevel2Type(Level2Type type)
        {
            if (type == model.Type)
            {
                return;
            }

            // Выгрузка текущего контрола
            if (level2Presenter != null)
            {
                // The old presenter is unregistered and unsubscribed before it is destroyed, so it
                // is not disposed twice and its clicks stop reaching this window.
                RemoveDisposablePresenter(level2Presenter);
                level2Presenter.PriceLevelClicked -= OnLevel2PresenterPriceLevelClicked;
                level2Presenter.HandleViewDestroyed();
                level2Presenter = null;
            }

            // Присвоение нового типа в модель
            model.Type = type;

            // Загрузка нового контрола
            view.ChangeLevel2Control(type);
        }

        /// <summary>
        /// Hotkeys in this window act on the current model link and the order entry presenter, with
        /// this presenter supplying default quantities.
        /// </summary>
        protected override IEventContext GetWindowContext()
        {
            return new Level2WindowContext(this, () => model.LinkInfo, sendOrderPresenter, this, executionQueryService.Link);
        }

        /// <summary>
        /// A click on a price level builds a context that also carries that level, then hands it to
        /// the shared mouse-click handling; Handled stays true if another handler already set it.
        /// </summary>
        private void OnLevel2PresenterPriceLevelClicked(object sender, PriceLevelClickedEventArgs args)
        {
            OrderFormAndPriceLevelContext context = new OrderFormAndPriceLevelContext(this, () => model.LinkInfo,
                sendOrderPresenter, this, args.PriceLevel, executionQueryService.Link);

            args.Handled |= OnViewMouseClicked(args.ClickEvent, args.LastButton, context);
        }

        /// <summary>
        /// Only a dynamic book that has been created can be centred; in other states the call is
        /// ignored.
        /// </summary>
        public void CenterDynamicView()
        {
            if (model.Type != Level2Type.Dynamic || level2Presenter == null)
            {
                return;
            }

            level2Presenter.CenterDynamicView();
        }

        /// <summary>
        /// Buying into a short or selling out of a long counts as decreasing; buying into a long or
        /// selling into a short counts as increasing. With no position or zero quantity the opening
        /// size is used.
        /// </summary>
        public long GetDefaultQuantity(Side side)
        {
            IReadonlyPosition position = executionQueryService.FindPosition(model.LinkInfo.GetSegmentId(tradingModeIdentity.TradingMode), model.LinkInfo.Ticker);
            if (position == null || position.Qnty == 0)
            {
                return this.GetSettings().IfOpeningPosition;
            }

            if ((side == Side.Buy && position.PositionSide == PositionSide.Short) ||
                (side != Side.Buy && position.PositionSide == PositionSide.Long))
            {
                // Decreasing size is either a fixed quantity or a percentage of the position; 100%
                // returns the whole position without lot rounding.
                if (!this.GetSettings().IsDecreasingQtyRelative)
                {
                    return this.GetSettings().IfDecreasingPosition;
                }

                if (this.GetSettings().IfDecreasingPosition == 100)
                {
                    return position.GetUnsignedQty();
                }

                return CalculateRelativeQty(position, this.GetSettings().IfDecreasingPosition);
            }

            // Increasing follows the same rule with its own fixed or percentage setting.
            if (!this.GetSettings().IsIncreasingQtyRelative)
            {
                return this.GetSettings().IfIncreasingPosition;
            }

            if (this.GetSettings().IfIncreasingPosition == 100)
            {
                return position.GetUnsignedQty();
            }

            return CalculateRelativeQty(position, this.GetSettings().IfIncreasingPosition);
        }

        /// <summary>
        /// Takes a percentage of the unsigned position size, rounded up, then rounds down to the
        /// lot size; for example 250 shares at 50% give 125, which becomes 100 for a lot of 100 and
        /// 0 for a lot of 200.
        /// </summary>
        private long CalculateRelativeQty(IReadonlyPosition pos, int defaultQtyPct)
        {
            long posQty = pos.GetUnsignedQty();
            long qty = (long) Math.Ceiling(posQty * defaultQtyPct / 100.0);
            // With a percentage below 100 the result is capped at the position size.
            if (posQty < qty && defaultQtyPct < 100)
            {
                return posQty;
            }

            Level1Quote level1 = null;
            // Without a cached quote for the ticker the result is 0, not the unrounded quantity.
            if (!level1Cache.TryGetLevel1Quote(model.LinkInfo.Ticker, SymbolUtils.GetMarket(model.LinkInfo.Ticker), out level1))
            {
                return 0;
            }

            // A quote without a positive lot size returns the unrounded quantity, per the existing
            // note about waiting for the lot size.
            if (level1 == null || level1.LotSize <= 0)
            {
                // Из Level1 ждём получения лот сайза
                return qty;
            }

            // Drops the remainder below a whole lot, so a quantity smaller than one lot comes out
            // as 0.
            return qty - qty%(long) level1.LotSize;
        }
    }
}
