/*
 * Keeps one summary row per major market for the main control, merging live trader state and
 * account parameters into an ordered ObservableCollection. Trader-parameter, execution-server and
 * segment-trader-state notifications enter through the background interface, which builds a
 * MarketTraderStateModel or AccountParametersModel. It hands that model to the UI interface, which
 * updates the row whose MarketName matches or inserts a new row and re-sorts. Both interfaces are
 * views of this same object returned by ContextResolutionUtil, so handlers are wired to
 * backgroundResolver rather than to this. The row list reads null until OnControlLoaded, and
 * Dispose unhooks both provider events and disposes every row's models. MarketSummaryViewModel
 * turns the two models of one market into display properties and re-raises all of them whenever
 * either model changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Config.Enums;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.CashBalances;
using Jalvivex.ClientApi.Users;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Castle.Core;
using Jalvivex.Risks.TraderState;

namespace Jalvivex.ClientTerminal.Part.MainControl
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class MainControlViewModel : AutoNotifyBaseClass, IDisposable, IMainControlViewModelUI, IMainControlViewModelBg
    {
        /// <summary>
        /// Wiring order matters here: the resolvers must exist before any handler is attached, and
        /// existing parameters are pushed once so rows appear before any change event. The
        /// trader-state subscription waits for the asynchronous user lookup because it needs the
        /// login.
        /// </summary>
        public MainControlViewModel(IDispatcherProvider uiDispatcher, ITradingModeIdentity tradingModeIdentity, ISegmentTraderStateSubscriptionManager stsSubscriptionManager, ICurrentUserService currentUserService, IExecutionServerNamesProvider executionServerNamesProvider, ICurrentUserParametersProvider<ImmutableTradingParameters> traderParametersProvider, ICashBalancesProvider balancesProvider)
        {
            this.uiDispatcher = uiDispatcher;
            this.tradingModeIdentity = tradingModeIdentity;
            this.stsSubscriptionManager = stsSubscriptionManager;
            this.executionServerNamesProvider = executionServerNamesProvider;
            this.traderParametersProvider = traderParametersProvider;
            this.currentUserService = currentUserService;
            this.balancesProvider = balancesProvider;

            // Returns the two interface views used for all later calls, plus a handle that Dispose
            // releases last.
            this.contextResolverHandle = ContextResolutionUtil.SetupContextResolution(uiDispatcher, this, out uiResolver, out backgroundResolver);

            // SelectorViewModel is abstract, so it can only be built through the proxy creator; it
            // starts hidden.
            selectorViewModel = AutoNotifyPropertyChangedProxyCreator.Instance.Create<SelectorViewModel>();
            selectorViewModel.IsVisible = false;

            traderParametersProvider.ParametersChanged += backgroundResolver.OnTraderParametersChanged;
            executionServerNamesProvider.ExecutionServerChanged += backgroundResolver.OnExecutionServerChanged;

            // Seeds a row for each market that already has parameters; several segments that map
            // to one market simply produce repeated updates for that market.
            foreach (var parameter in traderParametersProvider.GetAllParameters())
            {
               backgroundResolver.UpdateAccountParametersControl(parameter.SegmentId.ToMajorMarket());
            }
            
            // task.Result is read inside the continuation, so a faulted user lookup rethrows there
            // and no trader-state subscription is made.
            currentUserService.GetUserAsync().ContinueWith((task) =>
            {
                var login = task.Result.Login;
                this.stsSubscriptionManager.SubscribeOnSts(backgroundResolver.OnSegmentTraderStateAdded, login);
            });

        }


        /// <summary>
        /// Runs once; later calls return early. The resolver handle is disposed last because the
        /// row cleanup just before it still calls through uiResolver.
        /// </summary>
        public virtual void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            isDisposed = true;
            executionServerNamesProvider.ExecutionServerChanged -= backgroundResolver.OnExecutionServerChanged;
            traderParametersProvider.ParametersChanged -= backgroundResolver.OnTraderParametersChanged;
            uiResolver.ClearViewModels();
            contextResolverHandle.Dispose();
        }


        /// <summary>
        /// Only uiDispatcher is passed; the remaining constructor arguments are left to the
        /// creator, which returns a proxy exposing both interfaces. Use this instead of the
        /// constructor, since the class is abstract.
        /// </summary>
        public static MainControlViewModel Create(IDispatcherProvider uiDispatcher)
        {
            return ContextCheckingProxyCreatorWithDependencyResolution.Instance
                .Create<MainControlViewModel, IMainControlViewModelUI, IMainControlViewModelBg>(uiDispatcher);
        }

        void IMainControlViewModelBg.OnSegmentTraderStateAdded(ISegmentTraderState segmentTraderState)
        {
            ((IMainControlViewModelBg)this).UpdateMarketTraderStateControl(segmentTraderState);
        }

        /// <summary>
        /// A row is removed only when it already records a different server than the one reported.
        /// </summary>
        void IMainControlViewModelBg.OnExecutionServerChanged(object sender, ExecutionServerInfoArgs e)
        {
            uiResolver.VerifyExecutionServer(e.Market, e.ServerLogin);
        }

        /// <summary>
        /// Builds a whole new account model for the changed key's market rather than patching the
        /// existing one.
        /// </summary>
        void IMainControlViewModelBg.OnTraderParametersChanged(object sender, ParametersChangedEventArgs<ImmutableTradingParameters> e)
        {
            ((IMainControlViewModelBg)this).UpdateAccountParametersControl(e.Key.Market);
        }

        /// <summary>
        /// MarketSummaries reads null until this runs, so the notification raised here is what lets
        /// the view first see the collection.
        /// </summary>
        public virtual void OnControlLoaded()
        {
            isLoaded = true;
            this.RaisePropertyChanged(() => MarketSummaries);
        }

        /// <summary>
        /// Each update creates a new model; the row disposes its previous model when it takes this
        /// one.
        /// </summary>
        void IMainControlViewModelBg.UpdateMarketTraderStateControl(ISegmentTraderState segmentTraderState)
        {
            var marketTraderStateModel = MarketTraderStateModel.Create(uiDispatcher, segmentTraderState, traderParametersProvider);
            uiResolver.UpdateMarketState(marketTraderStateModel);
        }

        void IMainControlViewModelBg.UpdateAccountParametersControl(MajorMarkets market)
        {
            var accountParametersModel = new AccountParametersModel(market, traderParametersProvider, tradingModeIdentity, balancesProvider, currentUserService);
            uiResolver.UpdateAccountParameters(accountParametersModel);
        }

        public ObservableCollection<MarketSummaryViewModel> MarketSummaries
        {
            // Rows keep being added and updated before loading; only the getter hides them.
            get => isLoaded ? marketSummaries : null;
        }

        public SelectorViewModel SelectorViewModel
        {
            get => selectorViewModel;
        }

        public virtual bool IsPnLMode { get; set; }

        /// <summary>
        /// Rows are matched by MarketName. A market with no row yet gets a new one that holds only
        /// trader state until account parameters arrive.
        /// </summary>
        void IMainControlViewModelUI.UpdateMarketState(MarketTraderStateModel model)
        {
            var viewModel = marketSummaries.FirstOrDefault(ms => ms.MarketName == model.MarketName);
            if (viewModel != null)
            {
                viewModel.UpdateMarketTraderState(model);
                return;
            }

            AddSummary<MarketTraderStateModel>(model);
        }

        /// <summary>
        /// ObservableCollection cannot sort in place, so the new row is appended, a sorted copy is
        /// made, and the collection is cleared and refilled; observers see a reset followed by one
        /// add per row. Example: rows VIRTUAL and USMARKET plus a new USUSDT end as USMARKET,
        /// USUSDT, VIRTUAL.
        /// </summary>
        private void AddSummary<T>(T model)
        {
            marketSummaries.Add(AutoNotifyPropertyChangedProxyCreator.Instance.Create<MarketSummaryViewModel>(model));

            var orderedSummaries = marketSummaries.ToList();
            orderedSummaries.Sort(new MajorMarketsComparer());

            marketSummaries.Clear();
            foreach (MarketSummaryViewModel summary in orderedSummaries)
            {
                marketSummaries.Add(summary);
            }
        }

        private void RemoveSummary(MarketSummaryViewModel viewModel)
        {
            marketSummaries.Remove(viewModel);
        }

        /// <summary>
        /// Uses the same match-or-add rule by MarketName as UpdateMarketState.
        /// </summary>
        void IMainControlViewModelUI.UpdateAccountParameters(AccountParametersModel model)
        {
            var viewModel = marketSummaries.FirstOrDefault(ms => ms.MarketName == model.MarketName);
            if (viewModel != null)
            {
                viewModel.UpdateAccountParameters(model);
                return;
            }

            AddSummary<AccountParametersModel>(model);
        }

        /// <summary>
        /// Matches by Market, not MarketName. A missing row, or a row with no execution server yet,
        /// is left alone. For example, a row on server A is removed when B is reported and kept
        /// when A is reported.
        /// </summary>
        void IMainControlViewModelUI.VerifyExecutionServer(MajorMarkets market, string executionServer)
        {
            var viewModel = marketSummaries.FirstOrDefault(ms => ms.Market == market);
            if (viewModel?.ExecutionServer != null && viewModel.ExecutionServer != executionServer)
            {
                RemoveSummary(viewModel);
            }
        }

        /// <summary>
        /// Disposes each row's models but leaves the rows in the collection.
        /// </summary>
        void IMainControlViewModelUI.ClearViewModels()
        {
            foreach (var summary in marketSummaries)
            {
                summary.Dispose();
            }
        }

        #region Constructor readonly variables

        private readonly SelectorViewModel selectorViewModel;

        private readonly ISegmentTraderStateSubscriptionManager stsSubscriptionManager;
        private readonly IExecutionServerNamesProvider executionServerNamesProvider;
        private readonly ICurrentUserParametersProvider<ImmutableTradingParameters> traderParametersProvider;
        private readonly ICashBalancesProvider balancesProvider;
        private readonly ICurrentUserService currentUserService;

        private readonly IMainControlViewModelUI uiResolver;
        private readonly IMainControlViewModelBg backgroundResolver;
        private readonly IDisposable contextResolverHandle;

        private readonly IDispatcherProvider uiDispatcher;
        private readonly ITradingModeIdentity tradingModeIdentity;
        #endregion

        private bool isLoaded;
        private bool isDisposed;

        /// <summary>
        /// Changed only by the UI interface methods through AddSummary and RemoveSummary.
        /// </summary>
        private readonly ObservableCollection<MarketSummaryViewModel> marketSummaries = new ObservableCollection<MarketSummaryViewModel>();

        /// <summary>
        /// Orders by position in marketsOrder. Markets not listed get index -1 and sort before all
        /// listed ones, e.g. USMARKET 0, VIRTUAL 3, anything else -1.
        /// </summary>
        private class MajorMarketsComparer : System.Collections.Generic.IComparer<MarketSummaryViewModel>
        {
            public int Compare(MarketSummaryViewModel x, MarketSummaryViewModel y)
            {
                var indexInOrderCollectionForX = Array.IndexOf(marketsOrder, x.Market);
                var indexInOrderCollectionForY = Array.IndexOf(marketsOrder, y.Market);
                if (indexInOrderCollectionForX > indexInOrderCollectionForY)
                {
                    return 1;
                }

                return indexInOrderCollectionForX < indexInOrderCollectionForY ? -1 : 0;
            }

            private readonly MajorMarkets[] marketsOrder = { MajorMarkets.USMARKET, MajorMarkets.USUSDT, MajorMarkets.UTEXUSDT, MajorMarkets.VIRTUAL };
        }
    }

    /// <summary>
    /// A row holds at most one trader-state model and one account-parameters model for its market.
    /// The one it is built with is set first, and the other arrives later through the matching
    /// Update call. Where both are present, trader-state values win in the shared properties.
    /// </summary>
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class MarketSummaryViewModel : AutoNotifyBaseClass, IDisposable
    {
        private MarketTraderStateModel _marketTraderStateModel;
        private AccountParametersModel _accountParametersModel;

        protected MarketSummaryViewModel(MarketTraderStateModel marketTraderStateModel)
        {
            UpdateMarketTraderState(marketTraderStateModel);
        }

        protected MarketSummaryViewModel(AccountParametersModel accountParametersModel)
        {
            UpdateAccountParameters(accountParametersModel);
        }

        public virtual void Dispose()
        {
            _marketTraderStateModel?.Dispose();
            _accountParametersModel?.Dispose();
        }

        /// <summary>
        /// Ignores the same instance. Otherwise it disposes the old model, stores the new one
        /// through the virtual setter, and listens to it so any change re-raises every derived
        /// property. The model must not be null, since its event is subscribed unconditionally.
        /// </summary>
        public void UpdateMarketTraderState(MarketTraderStateModel model)
        {
            if (_marketTraderStateModel == model)
            {
                return;
            }

            _marketTraderStateModel?.Dispose();

            MarketTraderState = model;

            model.PropertyChanged += OnMarketTraderStateModelPropertyChanged;
        }

        /// <summary>
        /// Mirrors UpdateMarketTraderState for account parameters; model must not be null here
        /// either.
        /// </summary>
        public void UpdateAccountParameters(AccountParametersModel model)
        {
            if (_accountParametersModel == model)
            {
                return;
            }

            _accountParametersModel?.Dispose();

            AccountParameters = model;

            model.PropertyChanged += OnAccountParametersModelPropertyChanged;
        }

        private void OnMarketTraderStateModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyPropertiesChanged();
        }

        private void OnAccountParametersModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyPropertiesChanged();
        }

        /// <summary>
        /// Raises every value-bearing property whatever changed on the model; MarketName, Market
        /// and ExecutionServer are not included.
        /// </summary>
        private void NotifyPropertiesChanged()
        {
            RaisePropertyChanged(() => IsGrossPnlNegative);
            RaisePropertyChanged(() => IsNetPnlNegative);
            RaisePropertyChanged(() => IsRealizedNegative);
            RaisePropertyChanged(() => IsUnrealizedNegative);
            RaisePropertyChanged(() => IsGrossPnlPositive);
            RaisePropertyChanged(() => IsNetPnlPositive);
            RaisePropertyChanged(() => IsRealizedPositive);
            RaisePropertyChanged(() => IsUnrealizedPositive);
            RaisePropertyChanged(() => AccountStatus);
            RaisePropertyChanged(() => PositionQuantity);
            RaisePropertyChanged(() => TotalQuantity);
            RaisePropertyChanged(() => BpLeft);
            RaisePropertyChanged(() => BpNight);
            RaisePropertyChanged(() => Currency);
            RaisePropertyChanged(() => Balance);
        }

        /// <summary>
        /// Live trader state wins; without it, a blocked account shows OutOfLimits and anything else
        /// WithinRiskLimits.
        /// </summary>
        public Jalvivex.Risks.TraderRiskStatus AccountStatus
        {
            get
            {
                if (_marketTraderStateModel != null)
                {
                    return _marketTraderStateModel.AccountStatus;
                }
                else if (_accountParametersModel != null && _accountParametersModel.IsBlocked)
                {
                    return Risks.TraderRiskStatus.OutOfLimits;
                }
                return Jalvivex.Risks.TraderRiskStatus.WithinRiskLimits;
            }
        }

        public double? Balance
        {
            get => _accountParametersModel?.Balance;
        }

        public string PositionQuantity
        {
            get => _marketTraderStateModel?.PositionQuantity ?? "0";
        }

        public long TotalQuantity
        {
            get => _marketTraderStateModel?.TotalQuantity ?? 0;
        }

        public double BpLeft
        {
            // Without trader state this reads the day buying power, which requires account
            // parameters to be set; with neither model set it throws NullReferenceException.
            get =>_marketTraderStateModel?.BpLeft ?? _accountParametersModel.DayBuyingPower;
        }

        /// <summary>
        /// Reads 0 when only trader state is set.
        /// </summary>
        public double BpNight
        {
            get => _accountParametersModel?.NightBuyingPower ?? 0;
        }

        public Jalvivex.Common.Transport.Tcp.Messages.Data.Currencies Currency
        {
            // Falls back to the currency of the account's market, with the same null requirement
            // as BpLeft.
            get => _marketTraderStateModel?.Currency ?? _accountParametersModel.Market.GetCurrency();
        }

        public virtual MarketTraderStateModel MarketTraderState
        {
            get => _marketTraderStateModel;

            protected set => _marketTraderStateModel = value;
        }

        public virtual AccountParametersModel AccountParameters
        {
            get => _accountParametersModel;

            protected set => _accountParametersModel = value;
        }

        public string MarketName
        {
            // Returns null when neither model is set, whereas Market throws in that case.
            get
            {
                if (_marketTraderStateModel == null)
                {
                    return _accountParametersModel?.MarketName;
                }

                return _marketTraderStateModel.MarketName;
            }
        }

        public MajorMarkets Market
        {
            get
            {
                if (_marketTraderStateModel != null)
                {
                    return _marketTraderStateModel.Market;
                }
                else if (_accountParametersModel != null)
                {
                    return _accountParametersModel.Market;
                }
                else
                {
                    throw new InvalidOperationException("Values of marketTraderStateModel and accountParametersModel is null");
                }
            }
        }

        public string ExecutionServer
        {
            get => _accountParametersModel?.ExecutionServer;
        }

        public bool IsGrossPnlNegative
        {
            // Lifted comparison: with no trader state GrossPnl is null, and null < 0 is false, so
            // every sign flag reads false. IsRealizedNegative and IsRealizedPositive reach the
            // same result with an explicit null check.
            get => _marketTraderStateModel?.GrossPnl < 0;
        }

        public bool IsNetPnlNegative
        {
            get => _marketTraderStateModel?.NetPnL < 0;
        }

        public bool IsUnrealizedNegative
        {
            get => _marketTraderStateModel?.Unrealized < 0;
        }

        public bool IsRealizedNegative
        {
            get => _marketTraderStateModel != null && _marketTraderStateModel.Realized < 0;
        }

        public bool IsGrossPnlPositive
        {
            get => _marketTraderStateModel?.GrossPnl > 0;
        }

        public bool IsNetPnlPositive
        {
            get => _marketTraderStateModel?.NetPnL > 0;
        }

        public bool IsUnrealizedPositive
        {
            get => _marketTraderStateModel?.Unrealized > 0;
        }

        public bool IsRealizedPositive
        {
            get => _marketTraderStateModel != null && _marketTraderStateModel.Realized > 0;
        }
    }

    /// <summary>
    /// Holds the visibility, vertical position and height of a selector whose horizontal position
    /// is fixed at 0.
    /// </summary>
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class SelectorViewModel : AutoNotifyBaseClass
    {
        private const double ConstX = 0;

        public virtual bool IsVisible { get; set; }

        public virtual double Y { get; set; }

        public virtual double Height { get; set; }

        public virtual double X => ConstX;

        protected SelectorViewModel()
        {
        }
    }
}
