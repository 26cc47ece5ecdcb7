/*
 * Loads, shows and saves one trader's trading parameters for one market. Initialize stores the
 * lower-cased trader id and market, and sets the editable maxima: unlimited for the manager role,
 * otherwise the manager's own parameters. It then pushes any cached parameters to the UI; provider
 * ParametersChanged events for the same login and market push later updates the same way. The
 * first push enables Apply and raises OnInitialized. Apply sends the edited values to the user
 * manager service, waits up to ResponseTimeoutMs, and then either closes the window or sets
 * ApplyResultText.
 */
namespace Jalvivex.ClientTerminal.Part.TraderParametersEditControl
{
    using Castle.Core;
    using Jalvivex.ClientApi.Auth;
    using Jalvivex.ClientApi.Users;
    using Jalvivex.ClientTerminal.Framework.AutoNotify;
    using Jalvivex.ClientTerminal.Framework.Manager;
    using static Jalvivex.ClientTerminal.Framework.Strings;
    using Jalvivex.ClientTerminal.Framework.Threading;
    using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
    using Jalvivex.ClientTerminal.Framework.Wpf.Commands;
    using Jalvivex.Common.Transport.Tcp.Messages;
    using Jalvivex.Common.Transport.Tcp.Messages.Data;
    using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
    using Jalvivex.Common.Utils;
    using Jalvivex.Config.Enums;
    using JetBrains.Annotations;
    using NLog;
    using System;
    using System.Windows.Input;

    /// <summary>
    /// The class is abstract and gets its property-change behaviour from the interceptor. Instances
    /// must come from Create, not from new.
    /// </summary>
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class TraderParametersEditControlViewModel : AutoNotifyBaseClass, ITraderParametersEditControlViewModelUI,
        ITraderParametersEditControlViewModelBg, IDisposable
    {
        /// <summary>
        /// Milliseconds Apply blocks while waiting for the server's update response before it
        /// reports a timeout.
        /// </summary>
        public const int ResponseTimeoutMs = 5000;

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly AlteRorParametersProvider traderParametersProvider;
        private readonly IUserManagerService userManagerService;
        /// <summary>
        /// These resolvers are filled by SetupContextResolution. Interface members are called
        /// through them rather than through this, so each runs in the context its resolver is set
        /// up for.
        /// </summary>
        private readonly ITraderParametersEditControlViewModelUI uiResolver;
        private readonly ITraderParametersEditControlViewModelBg backgroundResolver;
        private readonly IDisposable contextResolverHandle;
        private readonly SimpleDelegateCommand applyCommand;
        /// <summary>
        /// The current user is read once, in the constructor. Its role decides both IsSuperManager
        /// and how Initialize sets maxima.
        /// </summary>
        private readonly ImmutableUserInfo manager;


        private string loweredTraderId;
        private MajorMarkets market;
        private TraderParametersViewModel traderParameters;
        /// <summary>
        /// Apply is enabled only when areParametersArrived is true and applying is false. The first
        /// flag never resets; the second is toggled around each Apply.
        /// </summary>
        private bool areParametersArrived;
        private bool applying;
        public Action OnInitialized;

        public TraderParametersEditControlViewModel(IDispatcherProvider uiDispatcher, AlteRorParametersProvider traderParametersProvider,
            IUserManagerService userManagerService, ICurrentUserService currentUserService)
        {
            this.traderParametersProvider = traderParametersProvider;
            this.userManagerService = userManagerService;

            // contextResolverHandle is kept so Dispose can release the resolution set up here.
            this.contextResolverHandle = ContextResolutionUtil
                .SetupContextResolution(uiDispatcher, this, out this.uiResolver, out this.backgroundResolver);

            this.applyCommand = new SimpleDelegateCommand(this.ExecuteApply, this.CanExecuteApply);
            this.manager = currentUserService.GetCurrentUserSync();

            this.traderParameters = TraderParametersViewModel.Create();
            // IsSuperManager must be set before the view builds its pane, since the view reads it
            // to choose editors and templates.
            this.traderParameters.IsSuperManager = this.manager.Role == UserRole.Manager;

            // This subscription lives until Dispose; without Dispose the provider keeps the view
            // model alive and keeps calling it.
            this.traderParametersProvider.ParametersChanged += this.OnTraderParametersProviderTraderParametersChanged;
        }

        /// <summary>
        /// The command handler passes work to the background resolver, so the blocking Wait inside
        /// Apply does not run on the command's calling path.
        /// </summary>
        private void ExecuteApply(ICommand sender, object commandParameter)
        {
            this.backgroundResolver.Apply();
        }

        /// <summary>
        /// Records the flag and asks the command to re-query CanExecuteApply, so bound buttons grey
        /// out while a request is in flight.
        /// </summary>
        void ITraderParametersEditControlViewModelUI.RefreshCanExecuteApply(bool isNowApplying)
        {
            this.applying = isNowApplying;
            this.applyCommand.SignalCanExecuteChanged();
        }

        private bool CanExecuteApply(ICommand sender, object commandParameter)
        {
            return this.areParametersArrived && !this.applying;
        }

        public virtual void Dispose()
        {
            this.traderParametersProvider.ParametersChanged -= this.OnTraderParametersProviderTraderParametersChanged;
            this.contextResolverHandle.Dispose();
        }

        /// <summary>
        /// Builds the proxied instance that wires up the UI and background interfaces; the
        /// dispatcher provider is the one the constructor receives.
        /// </summary>
        public static TraderParametersEditControlViewModel Create(IDispatcherProvider uiDispatcher)
        {
            return ContextCheckingProxyCreatorWithDependencyResolution.Instance
                .Create<TraderParametersEditControlViewModel,
                    ITraderParametersEditControlViewModelUI,
                    ITraderParametersEditControlViewModelBg>(uiDispatcher);
        }

        private void OnTraderParametersProviderTraderParametersChanged(object sender, ParametersChangedEventArgs<ImmutableTradingParameters> e)
        {
            // Events for any other trader or market are ignored. The comparison is exact, so it
            // relies on the key's login being lower case like loweredTraderId.
            if (e.Key.Login != this.loweredTraderId || e.Key.Market != this.market)
            {
                return;
            }

            this.uiResolver.SetupTraderParametersViewModel(e.Parameters);
        }

        /// <summary>
        /// Call once after construction. traderId must not be null, since it is lower-cased
        /// directly.
        /// </summary>
        public void Initialize(string traderId, MajorMarkets market)
        {
            this.loweredTraderId = traderId.ToLowerInvariant();
            this.market = market;

            // Managers get MaxValue on every cap, for example DayBpMaximum = double.MaxValue.
            // Other roles are capped by their own parameters for the same market.
            if (this.manager.Role == UserRole.Manager)
            {
                this.traderParameters.DayBpMaximum = double.MaxValue;
                this.traderParameters.NightBpMaximum = double.MaxValue;
                this.traderParameters.OrderShareLimitMaximum = int.MaxValue;
                this.traderParameters.PositionShareLimitMaximum = int.MaxValue;
                this.traderParameters.StopLossMaximum = double.MaxValue;
                this.traderParameters.MaxOpenPositionsMaximum = int.MaxValue;
                this.traderParameters.PctAutoFlatMaximum = double.MaxValue;
            }
            else
            {
                var managerParameters = this.traderParametersProvider.FindParameters(this.manager.Login, market);

                // With no manager parameters the maxima keep whatever values the model already
                // had. The miss is logged and Initialize continues.
                if (managerParameters == null)
                {
                    logger.Error("No trader parameters at market {0} found for manager {1}", market, this.manager.Login);
                }
                else
                {
                    this.traderParameters.SetMaximum(managerParameters);
                }
            }

            var traderParameters = this.FindTraderParameters();

            // If nothing is cached yet, the UI stays uninitialized and Apply disabled until a
            // matching ParametersChanged event arrives.
            if (traderParameters == null)
            {
                return;
            }

            this.uiResolver.SetupTraderParametersViewModel(traderParameters);
        }


        /// <summary>
        /// Virtual, as the proxy created in Create can intercept only virtual members. Null or
        /// empty means no message to show.
        /// </summary>
        [CanBeNull]
        public virtual string ApplyResultText { get; protected set; }

        [NotNull]
        public SimpleDelegateCommand ApplyCommand
        {
            get { return this.applyCommand; }
        }

        void ITraderParametersEditControlViewModelUI.CloseWindow()
        {
            ThreadPresenterService.GetCurrentThreadPresenter().Close();
        }

        /// <summary>
        /// Every arrival overwrites the edited model with server values. Only the first enables
        /// Apply and tells the view to build its pane.
        /// </summary>
        void ITraderParametersEditControlViewModelUI.SetupTraderParametersViewModel(ImmutableTradingParameters parameters)
        {
            this.traderParameters.Setup(parameters);
            if (!this.areParametersArrived)
            {
                this.areParametersArrived = true;
                this.uiResolver.RefreshCanExecuteApply(false);
                this.OnInitialized.Raise();
            }
        }

        [NotNull]
        public TraderParametersViewModel TraderParameters
        {
            get { return this.traderParameters; }
        }

        /// <summary>
        /// The busy flag is raised first and cleared in finally, so every early return and any
        /// exception re-enables Apply.
        /// </summary>
        void ITraderParametersEditControlViewModelBg.Apply()
        {
            this.uiResolver.RefreshCanExecuteApply(true);
            try
            {
                // The cached server record is re-read and passed to ToTransport together with the
                // edited model to build the update message.
                var foundTraderParameters = this.FindTraderParameters();

                if (foundTraderParameters == null)
                {
                    this.ApplyResultText = T("Failed to find trading parameters for the current user");
                    return;
                }

                // Clears any earlier message before the request, so a stale error is not left
                // showing during a new attempt.
                this.ApplyResultText = string.Empty;

                var transportTradingParameters = this.traderParameters.ToTransport(foundTraderParameters);
                var updateResultTask = this.userManagerService.RequestTradingParametersUpdate(transportTradingParameters);

                // Wait returns false after 5000 ms without a result. The message is shown and
                // logged, and the task is left running.
                if (!updateResultTask.Wait(ResponseTimeoutMs))
                {
                    var message = T("Server doesn't respond in reasonable amount of time!");
                    this.ApplyResultText = message;

                    logger.Info(message);
                    return;
                }

                this.HandleUpdateResult(updateResultTask.Result);
            }
            finally
            {
                this.uiResolver.RefreshCanExecuteApply(false);
            }
        }

        /// <summary>
        /// Looks up parameters by the stored lower-cased id and market. It returns null, after
        /// logging, when none are cached.
        /// </summary>
        private ImmutableTradingParameters FindTraderParameters()
        {
            var result = this.traderParametersProvider.FindParameters(this.loweredTraderId, this.market);
            if (result == null)
            {
                logger.Info("no trader parameters were found for {0},{1}", this.loweredTraderId, this.market);
            }

            return result;
        }

        /// <summary>
        /// The response is always logged. Only Succeded closes the window.
        /// </summary>
        private void HandleUpdateResult(IResponseMessage result)
        {
            logger.Info("traderId={0} and market={1} update response: ({2}) {3}", this.loweredTraderId, this.market, result.ResultType,
                result.ResultDescription);
            if (result.ResultType == RequestResultType.Succeded)
            {
                // exiting form
                this.uiResolver.CloseWindow();
            }
            else
            {
                // A failure's description is passed through TMessage. If that yields null or
                // empty, "Unknown error" is shown instead.
                this.ApplyResultText = TMessage(result.ResultDescription);
                if (string.IsNullOrEmpty(this.ApplyResultText))
                {
                    this.ApplyResultText = T("Unknown error");
                }
            }
        }
    }
}
