/*
 * Drives one window that hosts a new-high/new-low control and a linker control, and ties both to
 * the window's link group. The constructor attaches itself to the view and builds a presenter for
 * each child control. It also listens for ticker changes in the control's view model, so that a
 * non-empty selected symbol is raised as a link change. Incoming link changes flow the other way:
 * a ticker is pushed into the control, and a segment or market is kept for GetLink. Settings reach
 * the view and both child presenters through ApplySettings, which also reports a changed persist
 * id.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Filter;
using Jalvivex.ClientTerminal.CustomControl.LinkerControl;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Restrictions;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Menu;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Framework.Tickers;
using Jalvivex.ClientTerminal.Part.NewHighNewLowControl;
using Jalvivex.Common.Data;

namespace Jalvivex.ClientTerminal.Part.NewHighNewLowForm
{
    [MenuWindow(AllowCreation = true, AllowHistory = true,
        GroupCaption = "T(_New High New Low)", MenuName = "T(_Windows)",
        MenuPosition = 3, GroupPosition = 4, AutomationId = "NewNewHighNewLowMenuItem")]
    [IsRestrictedTo(RestrictionRules.IsCommonTerminal)]
    [SettingsInstallerType(typeof(NewHighNewLowFormSettingsInstaller))]
    [Jalvivex.ClientTerminal.Part.Settings.SettingsInterfaceInstallerType(typeof(NewHighNewLowFormSettingsInterfaceInstaller))]
    public class NewHighNewLowFormPresenter : LinkableWindowPresenterBase<NewHighNewLowFormSettings>, INewHighNewLowFormObserver, IMenuWindow
    {
        #region Static

        public const string NewHighNewLowCategoryId = "NewHighNewLow";

        /// <summary>
        /// Shared counter for window numbering; the first instance gets 1, the next 2, and so on.
        /// </summary>
        private static int nextSerial = 0;

        #endregion

        /// <summary>
        /// Interlocked.Increment keeps serials distinct when windows are created on different
        /// threads; the serial ends the caption, so the third window reads as the translated title
        /// followed by 3.
        /// </summary>
        private readonly int serial = Interlocked.Increment(ref nextSerial);
        /// <summary>
        /// Stands in as the persist id until settings with their own id have been applied.
        /// </summary>
        private Guid uniqueId = Guid.NewGuid();
        private readonly SimpleSettingsApplier<NewHighNewLowFormSettings> settingsApplier;
        
        private readonly INewHighNewLowFormView view;

        private readonly NewHighNewLowControlPresenter newHighNewLowControlPresenter;

        private readonly LinkerControlPresenter linkerControlPresenter;

        private readonly string caption;
        /// <summary>
        /// Changed only by HandleLinkChanged and read by GetLink; it keeps its default value until
        /// a link carrying a segment or market arrives.
        /// </summary>
        private SegmentOrMarket segmentOrMarket;

        public NewHighNewLowFormPresenter(INewHighNewLowFormView view, IFilterService filterService, IHotkeyManager hotkeyManager, ILinkManager linkManager, ITradingModeIdentity tradingModeIdentity) : base(view, null, hotkeyManager, tradingModeIdentity)
        {
            this.caption = string.Format("{0} {1}", Strings.T("New High New Low"), serial);
            this.view = view;
            this.view.Attach(this);
            settingsApplier = new SimpleSettingsApplier<NewHighNewLowFormSettings>(ApplySettings);

            var linkerControlView = view.GetLinkerControlView();
            linkerControlPresenter = new LinkerControlPresenter(linkerControlView, linkManager);

            var newLowHighControlView = view.GetNewHighNewLowControl();
            // Ticker changes in the view model go to OnViewModelSelectedTickerChanged, which reads
            // the symbol back through the control presenter built below.
            newLowHighControlView.ViewModel.TickerChanged += OnViewModelSelectedTickerChanged;

            newHighNewLowControlPresenter = new NewHighNewLowControlPresenter(newLowHighControlView, filterService);

            AddDisposablePresenter(newHighNewLowControlPresenter);
            AddDisposablePresenter(linkerControlPresenter);
        }

        /// <summary>
        /// On the first call oldSettings is null, so the generated guid counts as the old id;
        /// loading settings with a stored PersistId then raises a change from the guid to that id.
        /// Later calls compare the previous settings' id with the new one.
        /// </summary>
        private void ApplySettings(NewHighNewLowFormSettings oldSettings, NewHighNewLowFormSettings newSettings)
        {
            string oldId = oldSettings != null ? oldSettings.PersistId : uniqueId.ToString();

            view.ApplySettings(newSettings);
            linkerControlPresenter.ApplySettings(newSettings);
            newHighNewLowControlPresenter.ApplySettings(newSettings.ControlSettings);

            // No event when the id is unchanged, so reapplying settings with the same id is
            // silent.
            if (newSettings.PersistId != oldId)
            {
                RaisePersistIdChanged(oldId, newSettings.PersistId, PersistIdChangeResponse.None);
            }
        }

        private void OnViewModelSelectedTickerChanged(object sender, EventArgs eventArgs)
        {
            var symbol = newHighNewLowControlPresenter.GetCurrentSymbol();
            // A null or empty symbol is not sent to the link group.
            if (!string.IsNullOrEmpty(symbol))
            {
                RaiseLinkChanged(symbol);
            }
        }

        #region Overrides of DockedWindowPresenterBase

        /// <summary>
        /// Reports no match for any parameters.
        /// </summary>
        public override bool IsSame(Dictionary<string, object> parameters)
        {
            return false;
        }

        public override object[] Additional
        {
            // A new one-element array holding the view is built on each read.
            get { return new object[] { view }; }
        }

        #endregion

        #region Overrides of WindowPresenterBase

        public override string Caption
        {
            get { return caption; }
        }

        public override string WindowType
        {
            get { return "HL"; }
        }

        public override event EventHandler CaptionChanged;

        #endregion

        #region Overrides of LinkableWindowPresenterBase

        /// <summary>
        /// A null ticker or segment in the partial link leaves the current value as it is; both can
        /// be applied in one call.
        /// </summary>
        protected override void HandleLinkChanged(PartialLinkInfo changedLinkInfo)
        {
            if (changedLinkInfo.Ticker != null)
            {
                newHighNewLowControlPresenter.SetSelectedTickerTo(changedLinkInfo.Ticker);
            }

            if (changedLinkInfo.SegmentOrMarket != null)
            {
                segmentOrMarket = changedLinkInfo.SegmentOrMarket.Value;
            }
        }

        public override LinkInfo GetLink()
        {
            // Pairs the control's current symbol with the last segment or market received from a
            // link.
            return new LinkInfo(newHighNewLowControlPresenter.GetCurrentSymbol(), segmentOrMarket);
        }

        public override string PersistId
        {
            // Uses the same guid fallback as ApplySettings while no settings have been applied, so
            // both agree on the id before the first application.
            get { return settingsApplier.Settings != null ? settingsApplier.Settings.PersistId : uniqueId.ToString(); }
        }

        public override string CategoryId
        {
            get { return NewHighNewLowCategoryId; }
        }

        public override ISettingsApplier<NewHighNewLowFormSettings> SettingsApplier
        {
            get { return settingsApplier; }
        }

        #endregion
    }
}
