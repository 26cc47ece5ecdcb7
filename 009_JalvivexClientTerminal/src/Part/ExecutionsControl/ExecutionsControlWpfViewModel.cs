/*
 * Keeps a live list of order executions for one grid. After Init it loads the executions the query
 * service already holds, adds a row for each new execution, and removes rows when an execution
 * reset names their market and trader. The work is split across two explicitly implemented
 * interfaces, reached through uiResolver and backgroundResolver, which the constructor gets from
 * the context resolution setup. Changes to the collection go through the UI side, and data
 * handling goes through the background side. Rows are shown through a buffering sortable view, and
 * settings changes are tracked so the font size binding refreshes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientApi.Users;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Filter;
using Jalvivex.ClientTerminal.Framework.Wpf;
using Jalvivex.ClientTerminal.Framework.Wpf.Converters;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.Common.Utils;
using NCalc;
using Jalvivex.Config.Enums;
using Strings = Jalvivex.ClientTerminal.Framework.Strings;

namespace Jalvivex.ClientTerminal.Part.ExecutionsControl
{
    public abstract class ExecutionsControlWpfViewModel
        : ThrottlingFilterableControlViewModel<ExecutionRow>,
            IExecutionsControlWpfViewModelBg, IExecutionsControlWpfViewModelUI
    {
        /// <summary>
        /// Comes from the context resolution setup, and every change to executions is routed
        /// through it.
        /// </summary>
        private readonly IExecutionsControlWpfViewModelUI uiResolver;
        private readonly IExecutionsControlWpfViewModelBg backgroundResolver;
        /// <summary>
        /// Returned by the context resolution setup and disposed in Dispose to end it.
        /// </summary>
        private readonly IDisposable contextResolverHandle;

        private readonly ObservableCollection<ExecutionRow> executions;
        private ILevel1PushProvider level1Provider;
        private IExecutionQueryService executionQueryService;
        private IExecutionsControlSettingsFrontend settings;
        private IResetExecutionService resetExecutionService;
        private readonly ExecutionsCollectionView executionsCollectionView;

        private IParametersProvider<ImmutableTradingParameters> traderParametersProvider;
        private INativeAccountIdProvider nativeAccountIdProvider;
        private ICurrentUserService currentUserService;

        protected ExecutionsControlWpfViewModel(
            IContextCheckingInterceptor uiContextChecker,
            IContextCheckingInterceptor backgroundContextChecker,
            IDispatcherProvider uiDispatcher)
        {
            contextResolverHandle = ContextResolutionUtil
                .SetupContextResolution<ExecutionsControlWpfViewModel, IExecutionsControlWpfViewModelUI, IExecutionsControlWpfViewModelBg>(
                    uiDispatcher,
                    this,
                    uiContextChecker,
                    backgroundContextChecker,
                    out uiResolver,
                    out backgroundResolver);

            executions = new ObservableCollection<ExecutionRow>();
            executionsCollectionView = new ExecutionsCollectionView(executions);
        }

        /// <summary>
        /// Exposes ten row properties as expression parameters named after the properties, so
        /// filter text can refer to Account, Symbol, Side and the rest by those names for each row
        /// tested.
        /// </summary>
        protected override void SetExpressionParameters(Expression expression, ExecutionRow row)
        {
            expression.Parameters[Property.NameOf(() => row.Account)] = row.Account;
            expression.Parameters[Property.NameOf(() => row.Symbol)] = row.Symbol;
            expression.Parameters[Property.NameOf(() => row.Market)] = row.Market;
            expression.Parameters[Property.NameOf(() => row.SegmentId)] = row.SegmentId;
            expression.Parameters[Property.NameOf(() => row.OrderType)] = row.OrderType;
            expression.Parameters[Property.NameOf(() => row.OrderId)] = row.OrderId;
            expression.Parameters[Property.NameOf(() => row.Side)] = row.Side;
            expression.Parameters[Property.NameOf(() => row.UpdateTime)] = row.UpdateTime;
            expression.Parameters[Property.NameOf(() => row.NativeAccountId)] = row.NativeAccountId;
            expression.Parameters[Property.NameOf(() => row.ExecutionServer)] = row.ExecutionServer;
        }            

        /// <summary>
        /// The class is abstract, so instances are made by this proxy creator rather than with new.
        /// </summary>
        public static ExecutionsControlWpfViewModel Create(IDispatcherProvider uiDispatcher)
        {
            return ContextCheckingProxyCreator.Instance
                .Create<ExecutionsControlWpfViewModel, IExecutionsControlWpfViewModelUI, IExecutionsControlWpfViewModelBg>(uiDispatcher);
        }

        public void Init(
            ILevel1PushProvider level1Provider,
            IExecutionQueryService executionQueryService,
            IResetExecutionService resetExecutionService,
            IParametersProvider<ImmutableTradingParameters> traderParametersProvider,
            ICurrentUserService currentUserService,
            INativeAccountIdProvider nativeAccountIdProvider)
        {
            this.level1Provider = level1Provider;
            this.executionQueryService = executionQueryService;
            this.resetExecutionService = resetExecutionService;
            this.traderParametersProvider = traderParametersProvider;
            this.nativeAccountIdProvider = nativeAccountIdProvider;
            this.currentUserService = currentUserService;
            // IsManager depends on currentUserService, which is set only here, so bindings are
            // told to read it again.
            RaisePropertyChanged(() => IsManager);
            // Loading starts only after every service is stored, because AddRow reads the
            // providers for each replayed execution.
            backgroundResolver.LoadExistingExecutions();
        }

        public IExecutionsControlSettingsFrontend Settings => settings;

        /// <summary>
        /// The settings' font size in the grid's units (the font keeps it in points), announced on every settings change.
        /// </summary>
        public float? FontSize => settings == null ? null : FontSizeConverter.ConvertFromPoints(settings.Font.SizeInPoints);

        public ObservableCollection<ExecutionRow> Executions => executions;

        public ExecutionsCollectionView ExecutionsView => executionsCollectionView;

        public virtual void ApplySettings(IExecutionsControlSettingsFrontend newsettings)
        {
            backgroundResolver.ApplySettingsImpl(newsettings);
        }

        void IExecutionsControlWpfViewModelBg.ApplySettingsImpl(IExecutionsControlSettingsFrontend newsettings)
        {
            // Unhooks the previous settings so that an old object no longer raises FontSize
            // changes here; newsettings must not be null, since the handler is attached to it
            // without a check.
            if (settings != null)
                settings.PropertyChanged -= OnSettingsPropertyChanged;
            settings = newsettings;
            settings.PropertyChanged += OnSettingsPropertyChanged;
            RaisePropertyChanged(() => Settings);
            RaisePropertyChanged(() => FontSize);
        }

        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(() => FontSize);
        }

        public override void Dispose()
        {
            // Detaches the same handlers that LoadExistingExecutions attached; both services are
            // read without null checks, so Init must have run.
            executionQueryService.OrderExecutionArrived -= backgroundResolver.OnExecutionQueryServiceOrderExecutionArrived;
            resetExecutionService.ExecutionReset -= backgroundResolver.OnResetExecutionServiceExecutionReset;
            executionsCollectionView.Dispose();
            if (settings != null)
                settings.PropertyChanged -= OnSettingsPropertyChanged;
            contextResolverHandle.Dispose();
            base.Dispose();
        }

        void IExecutionsControlWpfViewModelBg.OnResetExecutionServiceExecutionReset(object sender, ExecutionResetEventArgs e)
        {
            // The index moves only past kept rows, because after a removal the next row shifts
            // into the same index. Example: with rows A (matching), B and C (matching), A is
            // removed at 0, B is kept and the index becomes 1, then C is removed at 1 and the loop
            // ends with Count 1. The loop relies on each removal shortening executions before
            // Count is checked again.
            for (var index = 0; index < executions.Count;)
            {
                var row = executions[index];
                // Trader ids are compared in lower case: the row's account is lowered here and
                // must appear in the event's lowered id set.
                if (row.Market != e.Market ||
                    !e.LoweredTraderIds.Contains(row.Account.ToLowerInvariant()))
                {
                    ++index;
                    continue;
                }
                uiResolver.RemoveExecutionAt(index);
            }
        }

        void IExecutionsControlWpfViewModelBg.LoadExistingExecutions()
        {
            foreach (var execution in executionQueryService.GetExecutions())
            {
                // Existing executions pass through the same handler as live ones, each as a
                // Clone(), and the live events are subscribed only after this replay.
                backgroundResolver.OnExecutionQueryServiceOrderExecutionArrived(this, new OrderExecutionArrivedEventArgs(execution.Clone()));
            }
            executionQueryService.OrderExecutionArrived += backgroundResolver.OnExecutionQueryServiceOrderExecutionArrived;
            resetExecutionService.ExecutionReset += backgroundResolver.OnResetExecutionServiceExecutionReset;
        }

        void IExecutionsControlWpfViewModelBg.OnExecutionQueryServiceOrderExecutionArrived(object sender, OrderExecutionArrivedEventArgs e)
        {
            AddRow(e.Execution);
        }

        private void AddRow(Execution execution)
        {
            // Both lookups use the execution's trader and segment. A missing native account id
            // shows as the translated "Error" text, but missing trading parameters throw and no
            // row is added.
            var tradingParameters = traderParametersProvider.FindParameters(execution.TraderId, execution.SegmentId);
            string nativeAccountId;
            if (!nativeAccountIdProvider.TryGetNativeAccountId(execution.TraderId, execution.SegmentId, out nativeAccountId))
            {
                nativeAccountId = Strings.T("Error");
            }
            if (tradingParameters == null)
                throw new Exception("Trading parameters can not be null!");
            var row = ExecutionRow.Create(execution, tradingParameters.ExecutionServer, nativeAccountId);
            // Asks the level 1 provider for the symbol's quote, which the row stores through Set
            // whenever the callback runs; UpdateBy then applies the execution itself.
            level1Provider.FindLevel1Quote(execution.Symbol, (ticker, quote1) => row.Set(quote1));
            row.UpdateBy(execution);
            uiResolver.AddExecution(row);
        }

        void IExecutionsControlWpfViewModelUI.AddExecution(ExecutionRow row)
        {
            executions.Add(row);
        }

        void IExecutionsControlWpfViewModelUI.RemoveExecutionAt(int index)
        {
            executions.RemoveAt(index);
        }

        public bool IsManager
        {
            // False until Init supplies the user service; after that, each read asks the service.
            get { return currentUserService != null && currentUserService.IsManagerOrFailSync(); }
        }

        protected override void OnFilterRequired(FilterChangedEventArgs e)
        {
            // Routes the filter through uiResolver, so the view is refiltered by the UI-side
            // SetFilter below.
            uiResolver.SetFilter(e.Filter);
        }        

        void IFilterableUI.SetFilter(string filter)
        {
            // Passes the text, together with executionsCollectionView, to the base class filter
            // logic.
            base.SetFilter(filter, executionsCollectionView);
        }
    }
}
