/*
 * Runs one watch list window by combining a linker control, a watch list grid and a ticker panel
 * under a linkable window presenter. Settings reach ApplySettings through the settings applier,
 * which passes them to the view, the linker and the grid, then reports a persist id change if
 * there is one and refreshes the caption. A row selected in the grid raises a link change with its
 * symbol. An incoming link selects that ticker and stores its segment or market. Tickers entered
 * in the ticker panel are added to the list, and the grid's subscription errors are shown in the
 * ticker panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Filter;
using Jalvivex.ClientTerminal.CustomControl.LinkerControl;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Enums;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Menu;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Framework.Tickers;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.ClientTerminal.Part.TickerPanel;
using Jalvivex.ClientTerminal.Part.WatchListControl;
using Jalvivex.Common.Utils;
using Strings = Jalvivex.ClientTerminal.Framework.Strings;

namespace Jalvivex.ClientTerminal.Part.WatchListForm {
    // IWatchListFormObserver and IWatchListFormView are built from their own files, the fuller copies.
    [MenuWindow(AllowCreation = true, AllowHistory = true, MenuName = "T(_Windows)", GroupCaption = "T(_Watch List)", MenuPosition = 3, GroupPosition = 4, AutomationId = "NewWatchListMenuItem")]
    [SettingsInstallerType(typeof(WatchListFormSettingsInstaller))]
    [SettingsInterfaceInstallerType(typeof(WatchListFormSettingsInterfaceInstaller))]
    public class WatchListFormPresenter : LinkableWindowPresenterBase<WatchListFormSettings>, IWatchListFormObserver, IMenuWindow {
        /// <summary>
        /// The installers use the same id as the persist id of the shared defaults entry, so it
        /// must stay in step with them.
        /// </summary>
        public const string WatchListCategoryId = "WatchList";

        private readonly ExtendedSettingsApplier<WatchListFormSettings> settingsApplier;
        private readonly IWatchListFormView view;
        private readonly WatchListFormModel model;
        private readonly WatchListControlPresenter watchListControlPresenter;
        private readonly LinkerControlPresenter linkerControlPresenter;
        private readonly TickerPanelPresenter tickerPanelPresenter;
        /// <summary>
        /// Persist id used until settings are applied. It is generated for each presenter, so two
        /// windows without settings never share an id.
        /// </summary>
        private Guid uniqueId = Guid.NewGuid();
        /// <summary>
        /// Holds the enum's default until a link supplies a value. Its only use is to be returned
        /// by GetLink.
        /// </summary>
        private SegmentOrMarket segmentOrMarket;

        public WatchListFormPresenter(WatchListFormModel model, IWatchListFormView view, IFilterService filterService, IDataService dataService,
                ISymbolsService symbolsService, IHotkeyManager hotkeyManager, ILinkManager linkManager
                , ITradingModeIdentity tradingModeIdentity, IEasyToBorrowService easyToBorrowService, ICurrentUserService currentUserService) : base(view, null, hotkeyManager, tradingModeIdentity) {

            this.model = model;
            this.view = view;

            // ApplySettings runs when a whole settings object is applied, and
            // OnSettingsPropertyChanged runs when one property is edited.
            settingsApplier = new ExtendedSettingsApplier<WatchListFormSettings>(ApplySettings, OnSettingsPropertyChanged);

            // Link Manager
            var linkerControlView = view.GetLinkerControlView();
            linkerControlPresenter = new LinkerControlPresenter(linkerControlView, linkManager);

            var watchListView = view.GetWatchListControl();
            watchListView.ViewModel.PropertyChanged += OnWatchListControlViewModelPropertyChanged;

            watchListControlPresenter = new WatchListControlPresenter(watchListView, dataService, symbolsService, filterService, easyToBorrowService, currentUserService, tradingModeIdentity);
            watchListView.ViewModel.SubscriptionErrorStateChanged += OnSubscriptionErrorsCheckFinished;

            tickerPanelPresenter = new TickerPanelPresenter(view.GetTickerPanelControl(), true);
            tickerPanelPresenter.TickerChanged += OnTickerPanelPresenterTickerChanged;

            // Hands the child presenters to the base class, which disposes them with this window.
            AddDisposablePresenter(watchListControlPresenter);
            AddDisposablePresenter(tickerPanelPresenter);
            AddDisposablePresenter(linkerControlPresenter);
        }

        private void OnSubscriptionErrorsCheckFinished(object sender, SubscriptionErrorEventArgs errorCheckEventArgs) {
            // A null argument means the last check found no errors. The override is then cleared
            // with level None instead of showing an error.
            if(errorCheckEventArgs != null) {
                tickerPanelPresenter.OverrideErrors(errorCheckEventArgs.GetMessage(), ErrorLevel.Error);
            }
            else {
                tickerPanelPresenter.OverrideErrors(null, ErrorLevel.None);
            }
        }

        private void ApplySettings(WatchListFormSettings oldSettings, WatchListFormSettings newSettings) {
            // For the first apply there are no old settings, so the generated id stands in for
            // them, which is what PersistId returned until now. If saved settings carry "abc",
            // then "abc" differs from the guid and the change is raised.
            var oldPersistId = oldSettings != null ? oldSettings.PersistId : uniqueId.ToString();
            view.ApplySettings(newSettings);
            linkerControlPresenter.ApplySettings(newSettings);
            watchListControlPresenter.ApplySettings(newSettings.DisplaySettings);

            if (newSettings.PersistId != oldPersistId) {
                RaisePersistIdChanged(oldPersistId, newSettings.PersistId, PersistIdChangeResponse.None);
            }

            // Raised on every apply, because the new settings may carry a different title.
            RaiseCaptionChanged();
        }

        private void OnSettingsPropertyChanged(WatchListFormSettings settings, 
            string propertyName) {

            // Only title edits refresh the caption; edits to other properties need nothing here.
            if(propertyName == nameof(settings.Caption)) {
                RaiseCaptionChanged();
            }
        }

        private void OnWatchListControlViewModelPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if(e.PropertyName == WatchListControlViewModel.SelectedRowProperty) {
                var symbol = watchListControlPresenter.GetSelectedSymbol();
                // A null or empty selection raises no link, so clearing the grid leaves linked
                // windows as they are.
                if (!string.IsNullOrEmpty(symbol)) {
                    RaiseLinkChanged(symbol);
                }
            }
        }

        public override bool IsSame(Dictionary<string, object> parameters) {
            // Never matches any parameters, so no existing watch list ever counts as the same
            // window.
            return false;
        }

        public override object[] Additional => new object[] { this.view, this.model };

        public void HandleLoaded() {
            view.ActivateView();
        }

        public override string Caption {
            get {
                var caption = settingsApplier.Settings?.Caption;
                // An empty title shows "Untitled" here, while RaiseCaptionChanged puts "Watch
                // List" on the view itself.
                return string.IsNullOrEmpty(caption) ? Strings.T("Untitled") : caption;
            }
        }

        public override string WindowType => Strings.T("WL");

        public override event EventHandler CaptionChanged;

        public void AddTicker(string newTicker) {
            watchListControlPresenter.AddTicker(newTicker);
        }

        private void OnTickerPanelPresenterTickerChanged(string symbol) {
            // Blank or whitespace-only input from the panel is ignored rather than added as a row.
            if(string.IsNullOrWhiteSpace(symbol))
                return;
            AddTicker(symbol);
        }

        private void RaiseCaptionChanged() {
            // Updates the view model's title first and then raises CaptionChanged, even when the
            // text did not change.
            var caption = settingsApplier.Settings?.Caption;
            caption = string.IsNullOrEmpty(caption) ? Strings.T("Watch List") : caption;
            view.ViewModel.Caption = caption;
            EventUtil.Raise(CaptionChanged, this, new EventArgs());
        }

        protected override void HandleLinkChanged(PartialLinkInfo changedLinkInfo) {
            // A partial link may carry only a ticker or only a segment, so each is applied on its
            // own.
            if(changedLinkInfo.Ticker != null) {
                watchListControlPresenter.SetSelectedSymbolTo(changedLinkInfo.Ticker);
            }
            if(changedLinkInfo.SegmentOrMarket.HasValue) {
                this.segmentOrMarket = changedLinkInfo.SegmentOrMarket.Value;
            }            
        }

        public override LinkInfo GetLink() {
            return new LinkInfo(watchListControlPresenter.GetSelectedSymbol(), segmentOrMarket);
        }

        /// <summary>
        /// Falls back to the same generated id that ApplySettings treats as the old id on the first
        /// apply.
        /// </summary>
        public override string PersistId => settingsApplier.Settings == null
            ? uniqueId.ToString()
            : settingsApplier.Settings.PersistId;
        public override string CategoryId => WatchListCategoryId;

        public override ISettingsApplier<WatchListFormSettings> SettingsApplier => settingsApplier;
    }
}
