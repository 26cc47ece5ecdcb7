/*
 * Drives a Time & Sales window. The constructor wires a ticker panel, the time and sales grid and
 * a linker control to the view, and it sends tickers typed in the panel out as link changes. The
 * settings applier calls ApplySettings with a whole settings object and OnSettingsPropertyChanged
 * for single properties; both push link and size filter values into the model and child
 * presenters. Incoming link changes are merged into the settings LinkInfo, or, while no settings
 * exist, parked in preSettingsLinkInfo until ApplySettings merges them. HandleViewDestroyed
 * removes the event subscriptions and disposes the applier.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientTerminal.Framework.Enums;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Menu;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.ClientTerminal.Part.TickerPanel;
using Jalvivex.ClientTerminal.Part.TimeSalesControl;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.TimeSalesForm {
    [MenuWindow(AllowCreation = true, AllowHistory = true,
        GroupCaption = "T(_Time & Sales)", MenuName = "T(_Windows)", MenuPosition = 3, GroupPosition = 3,
        AutomationId = "NewTimeSalesMenuItem")]
    [SettingsInstallerType(typeof(TimeSalesFormSettingsInstaller))]
    [SettingsInterfaceInstallerType(typeof(TimeSalesFormSettingsInterfaceInstaller))]
    public sealed class TimeSalesFormPresenter : LinkableWindowPresenterBase<TimeSalesFormSettings>, IMenuWindow {
        public const string TimeSalesCategoryId = "TimeSales";
        public const string TickerParameterKey = "Ticker";
        /// <summary>
        /// Shared by all instances. Each presenter atomically takes the next value into its serial
        /// field, so the first window gets 1 and untitled windows read "Undefined 1", "Undefined 2"
        /// and so on.
        /// </summary>
        private static int nextSerial;

        private readonly ExtendedSettingsApplier<TimeSalesFormSettings> settingsApplier;
        private readonly ITimesSalesFormView view;
        private readonly TimeSalesFormModel model;
        private readonly IDataService dataService;
        private readonly TimeSalesControlPresenter timeSalesControlPresenter;

        private readonly TickerPanelPresenter tickerPanelPresenter;
        private readonly Jalvivex.ClientTerminal.CustomControl.LinkerControl.LinkerControlPresenter
            linkerControlPresenter;
        private readonly int serial = Interlocked.Increment(ref nextSerial);
        // ReSharper disable once FieldCanBeMadeReadOnly.Local
        private Guid uniqueId = Guid.NewGuid();
        /// <summary>
        /// Only the latest link change seen before settings exist is kept; a second one overwrites
        /// the first rather than merging with it.
        /// </summary>
        private PartialLinkInfo preSettingsLinkInfo;

        public TimeSalesFormPresenter(TimeSalesFormModel model, ITimesSalesFormView view, IDataService dataService,
            IHotkeyManager hotkeyManager, ILinkManager linkManager, ITradingModeIdentity tradingModeIdentity,
            Dictionary<string, object> parameters = null)
            : base(view, parameters, hotkeyManager, tradingModeIdentity) {
            this.model = model;
            this.view = view;
            this.dataService = dataService;
            settingsApplier = new ExtendedSettingsApplier<TimeSalesFormSettings>(ApplySettings,
                OnSettingsPropertyChanged);

            tickerPanelPresenter = new TickerPanelPresenter(view.GetTickerControl());
            tickerPanelPresenter.TickerChanged += OnTickerPanelPresenterTickerChanged;
            dataService.SubscriptionError += OnDataServiceSubscriptionError;

            timeSalesControlPresenter =
                new TimeSalesControlPresenter(view.GetTimeSalesControlView(), LinkDataService);

            linkerControlPresenter =
                new Jalvivex.ClientTerminal.CustomControl.LinkerControl.LinkerControlPresenter(
                    view.GetLinkerControlView(), linkManager);

            // A Ticker parameter is applied as a link change. If the applier has no settings yet,
            // it waits in preSettingsLinkInfo.
            string ticker = GetParameter(TickerParameterKey, (string) null);
            if (ticker != null)
                HandleLinkChanged(new PartialLinkInfo(ticker));

            AddDisposablePresenter(timeSalesControlPresenter);
            AddDisposablePresenter(tickerPanelPresenter);
            AddDisposablePresenter(linkerControlPresenter);
        }

        protected override void OnFirstTimeFocused() {
            view.Invoke(() => { tickerPanelPresenter.FocusTickerInput(); });
        }

        private void OnTickerPanelPresenterTickerChanged(string newTicker) => RaiseLinkChanged(newTicker);

        private void OnDataServiceSubscriptionError(SubscriptionErrorEventArgs args) {
            // Only errors for the currently linked ticker and the Bars data type reach the ticker
            // panel; all others are ignored.
            if (args.Ticker != LinkDataService.LinkInfo.Ticker ||
                args.DataType != Jalvivex.Common.Transport.Tcp.Messages.Data.DataTypes.Bars) return;
            tickerPanelPresenter.OverrideErrors(args.GetMessage(), ErrorLevel.Error);
        }

        #region implemented abstract members of ManagedPresenterBase

        /// <summary>
        /// A null or empty ticker gives an id such as "Undefined 2". Caption returns this id, so
        /// the caption follows the ticker.
        /// </summary>
        public string Id => string.IsNullOrEmpty(model.LinkInfo.Ticker) ? "Undefined " + serial : model.LinkInfo.Ticker;

        public override bool IsSame(Dictionary<string, object> parameters) {
            string ticker = GetParameter(TickerParameterKey, (string) null, parameters);
            // Without a Ticker parameter the result is always false, so such requests never match
            // an existing window.
            return ticker != null && ticker == model.LinkInfo.Ticker;
        }

        public override object[] Additional => new object[] {view};

        #endregion 

        #region Custom Behaviors

        /// <summary>
        /// These write only to the settings. The model and grid follow only through
        /// OnSettingsPropertyChanged, if the applier reports the changed property.
        /// </summary>
        public void OnUseFilterChanged(bool isUseFilterOn) {
            this.GetSettings().UseFilter = isUseFilterOn;
        }

        public void OnSizeFilterValueChanged(long sizeFilterValue) {
            this.GetSettings().SizeFilter = sizeFilterValue;
        }

        #endregion

        /// <summary>
        /// Both event handlers are detached before the applier and the base are disposed, so these
        /// events no longer reach this presenter.
        /// </summary>
        protected override void HandleViewDestroyed() {
            tickerPanelPresenter.TickerChanged -= OnTickerPanelPresenterTickerChanged;
            dataService.SubscriptionError -= OnDataServiceSubscriptionError;

            settingsApplier.Dispose();
            base.HandleViewDestroyed();
        }

        /// <summary>
        /// The merged LinkInfo assigned to the settings is what OnSettingsPropertyChanged then
        /// compares with the model and applies through ApplyLinkManual.
        /// </summary>
        protected override void HandleLinkChanged(PartialLinkInfo changedLinkInfo) {
            if (settingsApplier.Settings == null)
                preSettingsLinkInfo = changedLinkInfo;
            else
                settingsApplier.Settings.LinkInfo = ((LinkInfo) settingsApplier.Settings.LinkInfo).GetMergedInfo(changedLinkInfo);
        }

        #region Behaviour Mode

        /// <summary>
        /// Used when whole settings are applied. It updates the model, caption and ticker panel but
        /// does not call RaiseLinkChanged, unlike ApplyLinkManual.
        /// </summary>
        private void ApplyLinkAuto(LinkInfo newLinkInfo) {
            model.LinkInfo = newLinkInfo;
            RaiseCaptionChanged();
            tickerPanelPresenter.SetTicker(newLinkInfo.Ticker);
        }

        private void ApplyLinkManual(LinkInfo newLinkInfo) {
            model.LinkInfo = newLinkInfo;
            RaiseCaptionChanged();
            RaiseLinkChanged(model.LinkInfo);
            tickerPanelPresenter.SetTicker(newLinkInfo.Ticker);
        }

        /// <summary>
        /// The model is updated first because OnSettingsPropertyChanged compares against
        /// model.UseFilter and model.SizeFilterValue to skip repeated values.
        /// </summary>
        private void ApplySizeFilter(bool isUsingFilter, long sizeFilterValue) {
            model.UseFilter = isUsingFilter;
            model.SizeFilterValue = sizeFilterValue;
            timeSalesControlPresenter.OnSizeFilterChanged(isUsingFilter, sizeFilterValue);
        }

        #endregion

        #region IWindowPresenter

        public override string Caption => Id;

        public override string WindowType => "TS";

        public override event EventHandler CaptionChanged;

        private void RaiseCaptionChanged() {
            CaptionChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region LinkableWindowPresenterBase

        /// <summary>
        /// Before settings exist, the model link is merged with any pending partial link, or with
        /// LinkInfo.Empty when none is pending.
        /// </summary>
        public override LinkInfo GetLink() => settingsApplier.Settings == null
            ? model.LinkInfo.GetMergedInfo(preSettingsLinkInfo ?? LinkInfo.Empty)
            : settingsApplier.Settings.LinkInfo;

        public override string PersistId => this.GetSettings() == null ? uniqueId.ToString() : this.GetSettings().PersistId;

        public override string CategoryId => TimeSalesCategoryId;

        public override ISettingsApplier<TimeSalesFormSettings> SettingsApplier => settingsApplier;

        #region progress

        private void ApplySettings(TimeSalesFormSettings oldSettings, TimeSalesFormSettings newSettings) {
            string oldPersistId = oldSettings != null ? oldSettings.PersistId : uniqueId.ToString();

            timeSalesControlPresenter.ApplySettings(newSettings.DisplaySettings);
            linkerControlPresenter.ApplySettings(newSettings);

            // A pending link is merged into the applier's settings and cleared, which leaves the
            // model update to the LinkInfo property change. Otherwise GetLink now returns the
            // settings link, and that link is applied without raising a link change.
            if (preSettingsLinkInfo != null)
            {
                settingsApplier.Settings.LinkInfo = ((LinkInfo) settingsApplier.Settings.LinkInfo).GetMergedInfo(preSettingsLinkInfo);
                preSettingsLinkInfo = null;
            }
            else
                ApplyLinkAuto(GetLink());

            ApplySizeFilter(newSettings.UseFilter, newSettings.SizeFilter);

            view.ApplySettings(newSettings);
            view.ViewModel.ApplySettings(newSettings);

            if (newSettings.PersistId != oldPersistId)
                RaisePersistIdChanged(oldPersistId, newSettings.PersistId, PersistIdChangeResponse.None);
        }

        private void OnSettingsPropertyChanged(TimeSalesFormSettings settings, string propertyName) {
            // Each branch acts only when the value differs from the model, so settings that repeat
            // the current state do nothing. Because && binds tighter than ||, either a changed
            // UseFilter or a changed SizeFilter re-applies both filter values.
            if (propertyName == Property.NameOf(() => settings.LinkInfo) && model.LinkInfo != (LinkInfo) settings.LinkInfo) {
                ApplyLinkManual(settings.LinkInfo);
            } else if ((propertyName == Property.NameOf(() => settings.UseFilter)
                        && model.UseFilter != settings.UseFilter) ||
                       propertyName == Property.NameOf(() => settings.SizeFilter)
                       && model.SizeFilterValue != settings.SizeFilter) {
                ApplySizeFilter(settings.UseFilter, settings.SizeFilter);
            }
        }

        #endregion

        #endregion

        #region Hotkey support

        /// <summary>
        /// The lambda reads model.LinkInfo when it is invoked, so the context reflects later link
        /// changes.
        /// </summary>
        protected override IEventContext GetWindowContext() => new GenericLinkContext(this, () => model.LinkInfo);

        #endregion
    }
}
