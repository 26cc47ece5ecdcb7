/*
 * Keeps an info panel's position size for the linked ticker up to date and formatted for display.
 * SetLink stores the ticker and segment, renews the level 1 quote subscription when the ticker
 * changes, and reads the position from the segment trader state. Position-change events, link
 * changes and execution resets then update that value. Quotes and settings both feed one size
 * formatter, and either a new position or a formatter redraw request raises a change notification
 * for FormattablePosition. Init is accepted only once and supplies the services that SetLink, the
 * event handlers and Dispose rely on.
 */
using System;
using Jalvivex.ClientApi;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Jalvivex.Risks.BuyingPower;
using Jalvivex.Risks.TraderState;
using NLog;

namespace Jalvivex.ClientTerminal.Part.InfoPanelControl
{
    public abstract class InfoPanelControlWpfViewModel : AutoNotifyBaseClass, IInfoPanelControlWpfViewModelUI, IInfoPanelControlWpfViewModelBg, ISettingsAware<InfoPanelControlSettings>, ISettingsAware, IDisposable
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The property name is computed once, so the Position setter and the formatter callback
        /// raise the same notification without rebuilding the expression.
        /// </summary>
        private static readonly string formattablePositionProperty =
            Property.NameOf<InfoPanelControlWpfViewModel, FormattableSize>(m => m.FormattablePosition);

        /// <summary>
        /// SetupContextResolution fills this field and backgroundResolver. SetLink and every event
        /// subscription go through backgroundResolver rather than calling this object directly.
        /// </summary>
        private readonly IInfoPanelControlWpfViewModelUI uiResolver;
        private readonly IInfoPanelControlWpfViewModelBg backgroundResolver;
        private readonly IDisposable contextResolverHandle;

        private readonly SizesPricesFormatter formatter = new SizesPricesFormatter(false);
        private readonly ExtendedSettingsApplier<InfoPanelControlSettings> settingsApplier;

        private ILevel1PushProvider level1Provider;
        private ILinkableExecutionQueryService executionQueryService;
        private IGenericTraderStateProvider<IClientTraderState> segmentTraderStateProvider;
        private ITradingModeIdentity tradingModeIdentity;
        private ICurrentUserService currentUserService;

        /// <summary>
        /// Starts as LinkInfo.Empty, so the first SetLink compares its ticker against the empty
        /// link's ticker.
        /// </summary>
        private LinkInfo loadedLinkInfo = LinkInfo.Empty;
        /// <summary>
        /// Handle to the current level 1 quote subscription, which CancelL1QSubscription disposes.
        /// </summary>
        private IDisposable disposableObject;
        /// <summary>
        /// Null means no segment trader state was found, which is a different case from a flat
        /// position of 0.
        /// </summary>
        private long? position;
        private IResetExecutionService resetExecutionService;

        #region Initialization
        protected InfoPanelControlWpfViewModel(IContextCheckingInterceptor uiContextChecker, IContextCheckingInterceptor backgroundContextChecker,
            IDispatcherProvider uiDispatcher)
        {
            // ApplySettings handles a whole settings object, and OnSettingsPropertyChanged handles
            // a change to one property.
            this.settingsApplier = new ExtendedSettingsApplier<InfoPanelControlSettings>(ApplySettings, OnSettingsPropertyChanged, null);

            contextResolverHandle = ContextResolutionUtil
                .SetupContextResolution(uiDispatcher, this, uiContextChecker, backgroundContextChecker,
                    out uiResolver, out backgroundResolver);

            // When the formatter asks for a redraw, for example after a quote or a settings
            // change, the displayed position is re-formatted even though its value has not
            // changed.
            this.formatter.RedrawSizesAndVolumesRequired += OnFormatterRedrawSizesAndVolumesRequired;
        }

        public static InfoPanelControlWpfViewModel Create(IDispatcherProvider uiDispatcher)
        {
            return ContextCheckingProxyCreator.Instance
                .Create<InfoPanelControlWpfViewModel, IInfoPanelControlWpfViewModelUI, IInfoPanelControlWpfViewModelBg>(
                    uiDispatcher);
        }

        public void Init(ILevel1PushProvider level1Provider, ILinkableExecutionQueryService executionQueryService, 
            IGenericTraderStateProvider<IClientTraderState> segmentTraderStateProvider, 
            ITradingModeIdentity tradingModeIdentity, ICurrentUserService currentUserService, IResetExecutionService resetExecutionService)
        {
            // A non-null executionQueryService marks a completed Init, so a second call throws
            // before any field is overwritten.
            if (this.executionQueryService != null)
            {
                throw new InvalidOperationException($"{this.GetType().Name} can be set up only once.");
            }

            if (level1Provider == null)
            {
                throw new ArgumentNullException(nameof(level1Provider));
            }

            if (executionQueryService == null)
            {
                throw new ArgumentNullException(nameof(executionQueryService));
            }

            if (segmentTraderStateProvider == null)
            {
                throw new ArgumentNullException(nameof(segmentTraderStateProvider));
            }

            this.level1Provider = level1Provider;
            this.executionQueryService = executionQueryService;
            this.segmentTraderStateProvider = segmentTraderStateProvider;
            this.resetExecutionService = resetExecutionService;

            this.tradingModeIdentity = tradingModeIdentity;
            this.currentUserService = currentUserService;

            // Handlers are attached through backgroundResolver, and Dispose must detach exactly
            // these same delegates.
            executionQueryService.PositionChanged += backgroundResolver.OnExecutionServicePositionChanged;
            executionQueryService.LinkChanged += backgroundResolver.OnLinkableExecutionQueryServiceLinkChanged;
            resetExecutionService.ExecutionReset += backgroundResolver.OnResetExecutionServiceExecutionReset;
        }

        public virtual void Dispose()
        {
            // The quote subscription and settings applier are released before the event handlers
            // are detached. The resolver handle is disposed last, after nothing refers to it any
            // more.
            this.CancelL1QSubscription();
            this.settingsApplier.Dispose();

            executionQueryService.PositionChanged -= backgroundResolver.OnExecutionServicePositionChanged;
            executionQueryService.LinkChanged -= backgroundResolver.OnLinkableExecutionQueryServiceLinkChanged;
            resetExecutionService.ExecutionReset -= backgroundResolver.OnResetExecutionServiceExecutionReset;

            this.contextResolverHandle.Dispose();
        }
        #endregion

        #region Execution service, trader state
        void IInfoPanelControlWpfViewModelBg.OnExecutionServicePositionChanged(object sender, PositionChangedEventArgs e)
        {
            // Ignores positions for any other ticker, or for a segment other than the one the link
            // maps to in the current trading mode.
            if (e.Position.Symbol != this.loadedLinkInfo.Ticker || e.Position.SegmentId != this.loadedLinkInfo.GetSegmentId(tradingModeIdentity.TradingMode))
            {
                return;
            }

            this.Position = e.Position.Qnty;
        }

        void IInfoPanelControlWpfViewModelBg.OnResetExecutionServiceExecutionReset(object sender, ExecutionResetEventArgs e)
        {
            // An explicit link trader takes priority over the logged-in user. The IDs in the event
            // are lower case, so the ID is lowered before the lookup; for example, a trader "Abc"
            // matches an entry "abc".
            var traderId = executionQueryService.Link ?? currentUserService.FindLoginSync();
            if (e.Market != SymbolUtils.GetMarket(loadedLinkInfo.Ticker) || traderId == null ||
                !e.LoweredTraderIds.Contains(traderId.ToLowerInvariant()))
            {
                return;
            }

            // A reset for this market and trader clears the shown position to 0 rather than
            // reloading it from trader state.
            Position = 0;
        }

        public virtual void OnLinkableExecutionQueryServiceLinkChanged(object sender, LinkChangedEventArgs<string> e)
        {
            // A different linked trader can hold a different position, so the position is read
            // again from trader state.
            this.UpdatePosition();
        }

        /// <summary>
        /// Every assignment raises a notification, even when the value is unchanged.
        /// </summary>
        private long? Position
        {
            get { return this.position; }
            set
            {
                this.position = value;

                this.RaisePropertyChanged(formattablePositionProperty);
            }
        }

        public FormattableSize FormattablePosition
        {
            get
            {
                // The value is formatted on each read, so the current SizeUnits and
                // ShowFractionalLots settings and the latest quote state apply. A null Position is
                // passed on to the formatter unchanged.
                return formatter.FormatSize(this.Position);
            }
        }
        #endregion

        #region Linkage
        public void SetLink(LinkInfo newLinkInfo)
        {
            // Routed through backgroundResolver, so SetLinkImpl runs through the background
            // context resolution.
            backgroundResolver.SetLinkImpl(newLinkInfo);
        }

        void IInfoPanelControlWpfViewModelBg.SetLinkImpl(LinkInfo newLinkInfo)
        {
            var prevLinkInfo = this.loadedLinkInfo;
            this.loadedLinkInfo = newLinkInfo;

            // The subscription is renewed only when the ticker changes, so a link change that
            // keeps the ticker leaves the quote stream running.
            if (newLinkInfo.Ticker != prevLinkInfo.Ticker)
            {
                this.CancelL1QSubscription();

                if (newLinkInfo.IsValid())
                {
                    this.disposableObject = this.level1Provider.FindLevel1Quote(this.loadedLinkInfo.Ticker,
                        this.OnLevel1Quote);
                }
            }

            // The position is always recomputed, because the segment can change even when the
            // ticker stays the same.
            this.UpdatePosition();
        }

        private void CancelL1QSubscription()
        {
            this.disposableObject?.Dispose();
        }

        /// <summary>
        /// This gives one of three results: 0 for an invalid link, null with a warning when no
        /// trader state matches the segment, market and trader, and otherwise the stored quantity,
        /// or 0 when the state holds no position for the ticker.
        /// </summary>
        private void UpdatePosition()
        {
            if (!this.loadedLinkInfo.IsValid())
            {
                this.Position = 0;
                return;
            }

            var segmentId = this.loadedLinkInfo.GetSegmentId(tradingModeIdentity.TradingMode);
            var market = SymbolUtils.GetMarket(this.loadedLinkInfo.Ticker);
            var traderId = executionQueryService.Link ?? currentUserService.FindLoginSync();
            var segmentTraderState = this.segmentTraderStateProvider
                .Find(new SegmentMarketAndLogin(segmentId, market, traderId));

            if (segmentTraderState == null)
            {
                logger.Warn("STS {0} not found",
                    new SegmentMarketAndLogin(segmentId, market, traderId));
                this.Position = null;
                return;
            }

            var position = segmentTraderState.FindPosition(this.loadedLinkInfo.Ticker);

            if (position == null)
            {
                this.Position = 0;
            }
            else
            {
                this.Position = position.Qnty;
            }
        }

        private void OnLevel1Quote(string ticker, Level1Quote quote)
        {
            // Quotes only update the formatter; any visible refresh comes through its redraw
            // event.
            this.formatter.UpdateBy(quote);
        }
        #endregion

        #region Formatting
        private void OnFormatterRedrawSizesAndVolumesRequired(object sender, EventArgs args)
        {
            this.RaisePropertyChanged(formattablePositionProperty);
        }
        #endregion

        #region Settings
        /// <summary>
        /// On a full apply, both formatter settings are pushed from the new settings, and the old
        /// settings are ignored.
        /// </summary>
        private void ApplySettings(IInfoPanelControlSettingsFrontend oldSettings, IInfoPanelControlSettingsFrontend newSettings)
        {
            this.OnSizeUnitsSettingChanged(newSettings);
            this.OnShowFractionalLotsSettingChanged(newSettings);
        }

        private void OnSettingsPropertyChanged(IInfoPanelControlSettingsFrontend settings, string propertyName)
        {
            // Any property other than these two is ignored.
            if (propertyName == Property.NameOf(() => settings.SizeUnits))
            {
                this.OnSizeUnitsSettingChanged(settings);
            }
            else if (propertyName == Property.NameOf(() => settings.ShowFractionalLots))
            {
                this.OnShowFractionalLotsSettingChanged(settings);
            }
        }

        private void OnSizeUnitsSettingChanged(IInfoPanelControlSettingsFrontend settings)
        {
            this.formatter.SizeUnits = settings.SizeUnits;
        }

        private void OnShowFractionalLotsSettingChanged(IInfoPanelControlSettingsFrontend settings)
        {
            this.formatter.ShowFractionalLots = settings.ShowFractionalLots;
        }

        /// <summary>
        /// Explicit non-generic interface member that returns the same typed applier.
        /// </summary>
        ISettingsApplier ISettingsAware.SettingsApplier 
            => this.SettingsApplier;

        public ISettingsApplier<InfoPanelControlSettings> SettingsApplier 
            => this.settingsApplier;
        #endregion
    }
}
