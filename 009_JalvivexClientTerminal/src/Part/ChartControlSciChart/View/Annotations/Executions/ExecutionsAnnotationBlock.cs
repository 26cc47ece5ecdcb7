/*
 * Shows a trader's executions for the chart's ticker as annotation items. Start records the ticker
 * and segment from chart settings and requests a Level 1 quote with HandleLevel1Quote as the
 * callback. When the callback runs, it loads existing executions for the ticker's market, adds one
 * item per matching execution, and only then subscribes to new executions and to execution resets.
 * Item changes go through uiResolver, which the constructor gets from context resolution. A
 * non-null currentTicker marks the block as started, Stop clears it, and a SegmentId change in the
 * settings restarts the block.
 */
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Block;
using Jalvivex.Common.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Jalvivex.Risks.TraderState;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Executions
{
  public abstract class ExecutionsAnnotationBlock : ZIndexMaintainingAnnotationBlock, IDisposable, IExecutionsAnnotationBlockUI, IExecutionsAnnotationBlockBg
  {
    private static readonly Logger logger = LogManager.GetCurrentClassLogger();
    private readonly IDispatcherProvider uiDispatcher;
    private readonly BarsSeriesViewModel parentSeries;
    private readonly ILevel1PushProvider level1Provider;
    private readonly IExecutionServiceRouter executionServiceRouter;
    private readonly ISegmentInfoProvider segmentInfoProvider;
    private readonly Jalvivex.ClientApi.Exec.State.ITradeStateProvider tradeStateProvider;
    private readonly ICurrentUserService currentUserService;
    private readonly IResetExecutionService resetExecutionService;
    private readonly IExecutionsAnnotationBlockUI uiResolver;
    private readonly IExecutionsAnnotationBlockBg backgroundResolver;
    private readonly IDisposable contextResolverHandle;
    private readonly IChartSettingsFrontend chartSettings;
    private IExecutionService currentTraderExecutionService;
    private IDisposable currentL1QRequest;
    private Level1Quote currentLevel1Quote;
    private string currentTicker;
    private Guid currentSegmentId;

    /// <summary>
    /// Context resolution is set up first, producing the uiResolver this class calls for ClearItems
    /// and AddExecution; the returned handle is disposed in Dispose.
    /// </summary>
    protected ExecutionsAnnotationBlock(IContextCheckingInterceptor uiContextChecker,
      IContextCheckingInterceptor backgroundContextChecker,
      IDispatcherProvider uiDispatcher,
      IChartSettingsFrontend chartSettings, int zIndexOffset,
      BarsSeriesViewModel parentSeries,
      ILevel1PushProvider level1Provider,
      IExecutionServiceRouter executionServiceRouter,
      ISegmentInfoProvider segmentInfoProvider,
      Jalvivex.ClientApi.Exec.State.ITradeStateProvider tradeStateProvider,
      ICurrentUserService currentUserService,
      IResetExecutionService resetExecutionService) : base(zIndexOffset)
    {
      this.contextResolverHandle = ContextResolutionUtil.SetupContextResolution(uiDispatcher, this,
        uiContextChecker, backgroundContextChecker,
        out this.uiResolver, out this.backgroundResolver);

      this.uiDispatcher = uiDispatcher;
      this.parentSeries = parentSeries;
      this.level1Provider = level1Provider;
      this.executionServiceRouter = executionServiceRouter;
      this.segmentInfoProvider = segmentInfoProvider;
      this.tradeStateProvider = tradeStateProvider;
      this.currentUserService = currentUserService;
      this.resetExecutionService = resetExecutionService;
      this.chartSettings = chartSettings;
    }

    /// <summary>
    /// The class is abstract, so instances come from ContextCheckingProxyCreator, which gets the
    /// constructor arguments from uiDispatcher onward; the two context checkers are not passed
    /// here.
    /// </summary>
    public static ExecutionsAnnotationBlock Create(IDispatcherProvider uiDispatcher,
      IChartSettingsFrontend chartSettings,
      int zIndexOffset,
      BarsSeriesViewModel parentSeries,
      ILevel1PushProvider level1Provider,
      IExecutionServiceRouter executionServiceRouter,
      ISegmentInfoProvider segmentInfoProvider,
      Jalvivex.ClientApi.Exec.State.ITradeStateProvider tradeStateProvider,
      ICurrentUserService currentUserService, IResetExecutionService resetExecutionService)
    {
      return ContextCheckingProxyCreator.Instance.Create<ExecutionsAnnotationBlock,
        IExecutionsAnnotationBlockUI, IExecutionsAnnotationBlockBg>
        (uiDispatcher, chartSettings, zIndexOffset, parentSeries, level1Provider, executionServiceRouter,
          segmentInfoProvider, tradeStateProvider, currentUserService, resetExecutionService);
    }

    /// <summary>
    /// Starting again with the same ticker does nothing; starting while already started with a
    /// different ticker throws, so callers must Stop first, as the SegmentId handler does.
    /// </summary>
    public void Start()
    {
      string ticker = currentTicker;
      if (ticker != null)
      {
        if (ticker == chartSettings.Ticker)
          return;

        throw new InvalidOperationException(GetType().Name + " was already started with ticker " + ticker + ", you can't start it with " + chartSettings.Ticker + ".");
      }

      currentTicker = chartSettings.Ticker;
      currentSegmentId = chartSettings.SegmentId;
      // The quote is requested only for a valid ticker and segment link. Otherwise
      // HandleLevel1Quote never runs, so no executions load and no execution or reset events are
      // subscribed, though the settings handler is still attached.
      bool isValid = LinkInfo.CreateFromSegment(chartSettings.Ticker, chartSettings.SegmentId).IsValid();
      if(isValid)
        currentL1QRequest = level1Provider.FindLevel1Quote(currentTicker, HandleLevel1Quote);
      chartSettings.PropertyChanged += OnChartSettingsPropertyChanged;
    }

    /// <summary>
    /// Removing handlers that were never attached does nothing for C# events, so Stop works whether
    /// or not the quote callback has run. Clearing currentTicker is what makes IsStopped true.
    /// </summary>
    public void Stop()
    {
      currentL1QRequest?.Dispose();
      chartSettings.PropertyChanged -= OnChartSettingsPropertyChanged;

      if (currentTraderExecutionService != null)
      {
        currentTraderExecutionService.OrderExecutionArrived -= OnExecutionServiceOrderExecutionArrived;
      }
      resetExecutionService.ExecutionReset -= OnResetExecutionServiceExecutionReset;
      uiResolver.ClearItems();

      currentLevel1Quote = null;
      currentTicker = null;
    }

    /// <summary>
    /// Only a SegmentId change restarts the block; other properties, Ticker included, are ignored
    /// here. Stop then Start re-reads Ticker and SegmentId and reloads the items.
    /// </summary>
    private void OnChartSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName != nameof(chartSettings.SegmentId)) return;
      if (IsStopped) return;
      this.Stop();
      this.Start();
    }

    /// <summary>
    /// Each item is disposed before the collection is emptied; the cast relies on every item being
    /// the ExecutionAnnotationViewModel that AddExecution creates.
    /// </summary>
    void IExecutionsAnnotationBlockUI.ClearItems()
    {
      foreach (var item in ItemCollection)
      {
        ((ExecutionAnnotationViewModel) item).Dispose();
      }

      ItemCollection.Clear();
    }

    /// <summary>
    /// Setting currentL1QRequest to null drops the request handle once the quote has arrived. A
    /// ticker whose market is Unknown loads no past executions but still subscribes to new ones.
    /// Guid.Empty as the segment means all segments: with three segments reported, the result is
    /// the union of three GetAllExecutions calls, run lazily as the foreach enumerates.
    /// </summary>
    private void HandleLevel1Quote(string ticker, Level1Quote quote)
    {
      currentL1QRequest = null;
      currentLevel1Quote = quote;
      var market = ticker.GetMarket();
      IEnumerable<IReadonlyExecution> executions = Array.Empty<IReadonlyExecution>();
      if (market != MajorMarkets.Unknown)
      {
        if (currentSegmentId == Guid.Empty)
          executions = segmentInfoProvider.GetAllSegments()
            .SelectMany(segmentId => GetExecutions(segmentId, market));
        else
          executions = GetExecutions(currentSegmentId, market);
      }

      // Executions are fetched per market, so other tickers in the same market are dropped by
      // symbol.
      foreach (IReadonlyExecution execution in executions)
      {
        if (execution.Symbol != currentTicker)
          continue;
        uiResolver.AddExecution(execution, currentLevel1Quote);
      }

      // Subscriptions come after the quote is stored, so live executions are paired with this
      // quote.
      currentTraderExecutionService = executionServiceRouter.FindOrAddCurrentTraderExecutionService();
      if (currentTraderExecutionService != null)
      {
        currentTraderExecutionService.OrderExecutionArrived += OnExecutionServiceOrderExecutionArrived;
      }
      resetExecutionService.ExecutionReset += OnResetExecutionServiceExecutionReset;
    }

    private IEnumerable<IReadonlyExecution> GetExecutions(Guid segmentId, MajorMarkets market) =>
      tradeStateProvider.GetAllExecutions(currentUserService.GetLoginOrFailSync(), market, segmentId);

    /// <summary>
    /// A reset for the ticker's market removes every item; resets for other markets are ignored.
    /// </summary>
    private void OnResetExecutionServiceExecutionReset(object sender, ExecutionResetEventArgs e)
    {
      if (e.Market != currentTicker.GetMarket())
        return;

      uiResolver.ClearItems();
    }

    /// <summary>
    /// Live executions pass the same filters as the initial load: the same symbol, and the same
    /// segment unless the block shows all segments (Guid.Empty).
    /// </summary>
    private void OnExecutionServiceOrderExecutionArrived(object sender, OrderExecutionArrivedEventArgs e)
    {
      if (e.Execution.Symbol != currentTicker)
        return;

      if (currentSegmentId != Guid.Empty && e.Execution.SegmentId != currentSegmentId)
        return;
      uiResolver.AddExecution(e.Execution, currentLevel1Quote);
    }

    void IExecutionsAnnotationBlockUI.AddExecution(IReadonlyExecution execution, Level1Quote level1Quote)
    {
      var annotation = new ExecutionAnnotationViewModel(execution, parentSeries, level1Quote, uiDispatcher);
      ItemCollection.Add(annotation);
    }

    private bool IsStopped
    {
      get { return currentTicker == null; }
    }

    /// <summary>
    /// Stops first if still running, so event handlers are detached before the context resolution
    /// handle is released.
    /// </summary>
    public virtual void Dispose()
    {
      if (!IsStopped)
        Stop();
      contextResolverHandle.Dispose();
    }
  }
}
