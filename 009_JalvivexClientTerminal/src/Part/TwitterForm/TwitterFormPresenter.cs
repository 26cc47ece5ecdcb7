/*
 * Presents a window showing Twitter content for one ticker, tied into window linkage. A ticker can
 * come from creation parameters, from the ticker panel or from linked windows, and every path ends
 * in the settings' LinkInfo. Links that arrive before settings exist are parked in
 * preSettingsLinkInfo and merged in by ApplySettings. Later LinkInfo changes reach ApplyLink
 * through OnSettingsPropertyChanged, and ApplyLink pushes a new ticker into the panel and twitter
 * control. Until settings are applied, Caption, PersistId and GetLink fall back to a serial
 * number, a random Guid and the parked link.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Menu;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Part.TickerPanel;
using Jalvivex.ClientTerminal.Part.TwitterControl;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.TwitterForm {
    [MenuWindow(
        AllowCreation = true,
        AllowHistory = true,
        GroupCaption = "T(T_witter)",
        MenuName = "T(_Windows)",
        MenuPosition = 3,
        GroupPosition = 1,
        AutomationId = "NewTwitterMenuItem")]
    [SettingsInstallerType(typeof (TwitterFormSettingsInstaller))]
    public sealed class TwitterFormPresenter: LinkableWindowPresenterBase<TwitterFormSettings>, IMenuWindow {
        public const string TwitterCategoryId = "Twitter";
        public const string TickerParameterKey = "Ticker";
        /// <summary>
        /// Shared by all instances and incremented atomically, so each window gets a distinct
        /// serial; the first window created gets 1.
        /// </summary>
        private static int serial;

        private readonly ExtendedSettingsApplier<TwitterFormSettings> settingsApplier;
        private readonly ITwitterFormView view;
        private readonly TickerPanelPresenter tickerPanelPresenter;
        private readonly TwitterControlPresenter twitterControlPresenter;
        private readonly CustomControl.LinkerControl.LinkerControlPresenter linkerControlPresenter;

        private PartialLinkInfo preSettingsLinkInfo;

        private readonly int currentSerial = Interlocked.Increment(ref serial);
        /// <summary>
        /// Holds the link last passed to ApplyLink; its ticker is compared with new ones so the
        /// same ticker is not reloaded.
        /// </summary>
        private LinkInfo loadedLinkInfo = LinkInfo.Empty;
        /// <summary>
        /// Serves as PersistId until settings arrive, and as the old id on the first ApplySettings
        /// call.
        /// </summary>
        private Guid uniqueId = Guid.NewGuid();

        public TwitterFormPresenter(ITwitterFormView view, IHotkeyManager hotkeyManager, ILinkManager linkManager, INewsService newsService, ITradingModeIdentity tradingModeIdentity, Dictionary<string, object> parameters = null)
            : base(view, parameters, hotkeyManager, tradingModeIdentity) {
            this.view = view;
            settingsApplier = new ExtendedSettingsApplier<TwitterFormSettings>(ApplySettings, OnSettingsPropertyChanged);
            
            tickerPanelPresenter = new TickerPanelPresenter(view.TickerSelector, false);
            // A ticker typed into the panel is broadcast as a link change, not applied directly.
            tickerPanelPresenter.TickerChanged += OnTickerPanelPresenterTickerChanged;

            var linkerControlView = view.LinkerControl;
            linkerControlPresenter = new CustomControl.LinkerControl.LinkerControlPresenter(linkerControlView, linkManager);

            twitterControlPresenter = new TwitterControlPresenter(view.TwitterView, newsService);

            AddDisposablePresenter(tickerPanelPresenter);
            AddDisposablePresenter(linkerControlPresenter);
            AddDisposablePresenter(twitterControlPresenter);

            // A ticker passed at creation goes to HandleLinkChanged; if settings are not yet
            // applied it is parked in preSettingsLinkInfo there.
            string ticker = GetParameter(TickerParameterKey, (string) null);
            if (!string.IsNullOrEmpty(ticker)) {
                HandleLinkChanged(new PartialLinkInfo(ticker));
            }
        }

        private void ApplySettings(TwitterFormSettings oldSettings, TwitterFormSettings newSettings) {
            // On the first call there are no old settings, so the temporary Guid is the old id,
            // and loading settings with any other PersistId raises PersistIdChanged from that
            // Guid.
            var oldPersistId = oldSettings != null ? oldSettings.PersistId : uniqueId.ToString();

            view.ApplySettings(newSettings.WindowSettings);
            linkerControlPresenter.ApplySettings(newSettings);

            if (newSettings.PersistId != oldPersistId) {
                RaisePersistIdChanged(oldPersistId, newSettings.PersistId, PersistIdChangeResponse.None);
            }
            // A link parked before settings existed wins: it is merged into the loaded LinkInfo
            // and cleared so it is used once. Otherwise the stored link is applied with isManual
            // false, so it is not re-broadcast.
            if (preSettingsLinkInfo != null) {
                settingsApplier.Settings.LinkInfo = (LinkInfoWrapper) ((LinkInfo) settingsApplier.Settings.LinkInfo).GetMergedInfo(preSettingsLinkInfo);
                preSettingsLinkInfo = null;
            } else {
                ApplyLink((LinkInfo) newSettings.LinkInfo, false);
            }
        }

        protected override void OnFirstTimeFocused() {
            // Focus goes to the ticker input through view.Invoke, with 10000 passed along with the
            // action.
            view.Invoke(() => {
                tickerPanelPresenter.FocusTickerInput();
            }, 10000);
        }

        private void OnSettingsPropertyChanged(TwitterFormSettings settings, string propertyName) {
            // Only LinkInfo changes are handled; they are applied as manual, so a changed ticker
            // is also re-broadcast.
            if (propertyName == Property.NameOf(() => settings.LinkInfo)) {
                ApplyLink((LinkInfo) settings.LinkInfo, true);
            }
        }

        protected override void HandleViewDestroyed() {
            settingsApplier.Dispose();
            base.HandleViewDestroyed();
        }

        private void OnTickerPanelPresenterTickerChanged(string ticker) {
            RaiseLinkChanged(ticker);
        }

        protected override void HandleLinkChanged(PartialLinkInfo changedLinkInfo) {
            // Before settings exist there is nothing to merge into, so the newest link replaces
            // any link parked earlier.
            if (settingsApplier.Settings == null) {
                preSettingsLinkInfo = changedLinkInfo;
                return;
            }

            settingsApplier.Settings.LinkInfo = (LinkInfoWrapper)((LinkInfo)settingsApplier.Settings.LinkInfo).GetMergedInfo( changedLinkInfo);
        }

        private void ApplyLink(LinkInfo newLinkInfo, bool isManual) {
            // The panel and control reload only for a non-empty ticker that differs from the
            // loaded one, but loadedLinkInfo is replaced every time. Example: with "ABC" loaded, a
            // new "ABC" changes nothing visible, while a link with an empty ticker clears the
            // stored ticker, so a later "ABC" reloads.
            if (!string.IsNullOrEmpty(newLinkInfo.Ticker) && newLinkInfo.Ticker != loadedLinkInfo.Ticker) {
                tickerPanelPresenter.SetTicker(newLinkInfo.Ticker);
                twitterControlPresenter.Ticker = newLinkInfo.Ticker;
                RaiseCaptionChanged();
                if (isManual){
                    RaiseLinkChanged(newLinkInfo);
                }
            }

            loadedLinkInfo = newLinkInfo;
        }

        public override bool IsSame(Dictionary<string, object> parameters) {
            var potentialTicker = GetParameter<string>(TickerParameterKey, null, parameters);
            // True only when the Ticker parameter is non-blank and equals this window's current
            // link ticker; a missing or whitespace ticker never matches.
            return !string.IsNullOrWhiteSpace(potentialTicker) && potentialTicker == GetLink().Ticker;
        }

        public override object[] Additional { 
            get { return new object[] { view }; }
        }

        public override string Caption {
            // Before settings exist the caption is "Undefined " plus the serial, e.g. "Undefined
            // 3" for the third window created; after that it is the linked ticker.
            get { return settingsApplier.Settings == null ? "Undefined " + currentSerial : settingsApplier.Settings.LinkInfo.Ticker; }
        }

        public override string WindowType {
            get { return TwitterCategoryId; }
        }

        public override event EventHandler CaptionChanged;

        public void RaiseCaptionChanged() {
            EventUtil.Raise(CaptionChanged, this, EventArgs.Empty);
        }

        public override LinkInfo GetLink() {
            // Without settings, the last applied link is merged with the parked one, or with
            // LinkInfo.Empty when nothing is parked.
            return settingsApplier.Settings == null ? loadedLinkInfo.GetMergedInfo(preSettingsLinkInfo ?? LinkInfo.Empty) : (LinkInfo) settingsApplier.Settings.LinkInfo;
        }

        public override string PersistId {
            get { return settingsApplier.Settings == null ? uniqueId.ToString() : settingsApplier.Settings.PersistId; }
        }

        public override string CategoryId {
            get { return TwitterCategoryId; }
        }

        public override ISettingsApplier<TwitterFormSettings> SettingsApplier {
            get { return settingsApplier; }
        }
    }
}
