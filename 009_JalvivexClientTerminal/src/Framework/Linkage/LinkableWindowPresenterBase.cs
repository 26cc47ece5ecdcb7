/*
 * Routes link changes between a window presenter and its link group, and exposes the settings
 * identity and applier for the window. The constructor creates a child link data service and
 * subscribes to its LinkChanged. An incoming change runs on the background thread when there is
 * one, or else at once. It is dropped when it equals the current link, and otherwise reaches the
 * subclass as a partial link holding only the parts that changed. Changes the subclass makes
 * itself go out through RaiseLinkChanged, which stays silent while an incoming link is being
 * applied, so applying a link never echoes back out.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Jalvivex.ClientApi;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Framework.Threading.Standalone;
using Jalvivex.ClientTerminal.Framework.Tickers;
using Jalvivex.Common.Utils;
using IWin32Window = System.Windows.Forms.IWin32Window;

namespace Jalvivex.ClientTerminal.Framework.Linkage
{
    /// <summary>
    /// Adds link logic on top of basic presenter to it
    /// </summary>
    public abstract class LinkableWindowPresenterBase<TSettings> : ManagedPresenterBase, ILinkableWindow<TSettings>
        where TSettings : ISettings
    {
        private readonly IChildLinkDataService childLinkDataService;
        protected readonly ITradingModeIdentity tradingModeIdentity;
        /// <summary>
        /// True only while HandleLinkChanged runs inside HandleLinkChangedInternal;
        /// RaiseLinkChanged reads it to drop outgoing events caused by an incoming link.
        /// </summary>
        private bool isApplyingLink;

        protected LinkableWindowPresenterBase(IWindowView view, Dictionary<string, object> parameters, IHotkeyManager hotkeyManager,
            ITradingModeIdentity tradingModeIdentity) :
            base(view, parameters, hotkeyManager)
        {
            this.tradingModeIdentity = tradingModeIdentity;
            childLinkDataService = new ChildLinkDataService();
            childLinkDataService.LinkChanged += OnDataServiceLinkChanged;
        }

        protected override void HandleViewDestroyed()
        {
            // Unsubscribes first so the service no longer calls into this presenter while the base
            // tears down; the service itself is disposed only after base teardown returns.
            childLinkDataService.LinkChanged -= OnDataServiceLinkChanged;
            base.HandleViewDestroyed();
            childLinkDataService.Dispose();
        }

        protected ILinkDataService LinkDataService => childLinkDataService;

        private void OnDataServiceLinkChanged(object sender, LinkChangedEventArgs args)
        {
            // BgThread is read once, so the null check and the BeginInvoke use the same value;
            // with no background thread the change runs on the thread that raised it.
            var bgThread = BgThread;
            if (bgThread == null)
            {
                HandleLinkChangedInternal(args);
            }
            else
            {
                bgThread.BeginInvoke(
                    (Action) (() => HandleLinkChangedInternal(args)), null);
            }
        }

        private void HandleLinkChangedInternal(LinkChangedEventArgs args)
        {
            // Skips an update equal to the current link, so the same state is not applied again.
            if (args.NewLinkInfo == GetLink()) //If we are already at this state
            {
                return;
            }

            // The flag is cleared in finally, so an exception in the subclass handler does not
            // leave outgoing link events muted.
            isApplyingLink = true;
            try
            {
                // Only the changed parts are passed on: a ticker-only change gives the new ticker
                // and a null segment or market, and the subclass treats null as unchanged.
                HandleLinkChanged(new PartialLinkInfo(args.TickerChanged ? args.NewLinkInfo.Ticker : null,
                    args.SegmentMarketChanged ? args.NewLinkInfo.SegmentOrMarket : (SegmentOrMarket?) null));
            }

            finally
            {
                isApplyingLink = false;
            }
        }

        protected abstract void HandleLinkChanged(PartialLinkInfo changedLinkInfo);

        public abstract LinkInfo GetLink();

        /// <summary>
        /// Attaches the group's parent service to the child service created in the constructor.
        /// </summary>
        void ILinkablePresenter.SetLinkDataService(IParentLinkDataService parent)
        {
            childLinkDataService.SetParent(parent);
        }

        public event EventHandler<WindowLinkChangedEventArgs> LinkChanged;

        protected void RaiseLinkChanged(string ticker)
        {
            RaiseLinkChanged(new PartialLinkInfo(ticker));
        }

        protected void RaiseLinkChanged(PartialLinkInfo changedLinkInfo)
        {
            // While an incoming link is applied, the subclass's own change notices are swallowed
            // here.
            if (isApplyingLink)
            {
                return;
            }

            EventUtil.Raise(LinkChanged, this, new WindowLinkChangedEventArgs(changedLinkInfo));
        }




        public event EventHandler<SettingsIdChangedEventArgs> CategoryChanged;

        protected virtual void RaiseCategoryChanged(string oldcategoryid, string newcategoryid)
        {
            // A category change always reports PersistIdChangeResponse.None, unlike
            // PersistIdChanged, which passes the caller's response.
            EventUtil.Raise(CategoryChanged, this, new SettingsIdChangedEventArgs(this, oldcategoryid, newcategoryid, PersistIdChangeResponse.None));
        }

        public event EventHandler<SettingsIdChangedEventArgs> PersistIdChanged;

        protected virtual void RaisePersistIdChanged(string oldpersistid, string newpersistid, PersistIdChangeResponse changeresponse)
        {
            EventUtil.Raise(PersistIdChanged, this, new SettingsIdChangedEventArgs(this, oldpersistid, newpersistid, changeresponse));
        }

        public abstract string PersistId { get; }

        public abstract string CategoryId { get; }

        public abstract ISettingsApplier<TSettings> SettingsApplier { get; }

        /// <summary>
        /// The non-generic interface member returns the typed applier.
        /// </summary>
        ISettingsApplier ISettingsAware.SettingsApplier
        {
            get { return this.SettingsApplier; }
        }
    }
}
