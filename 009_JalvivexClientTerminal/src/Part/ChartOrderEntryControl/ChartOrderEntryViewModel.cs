/*
 * Drives a chart-side order entry panel for one linked ticker and segment. Init stores the
 * services and subscribes to model, order, position and unrealized events. SetLink moves the panel
 * to a new ticker: it drops the old quote feeds, resets the model, picks lot or share mode from
 * the market and subscribes to new feeds, whose handlers keep prices, lot size, increments and
 * formats on the model. SendOrder checks, optionally confirms, builds and sends an order and
 * records its id, so that only rejections of this panel's orders are shown. For lot-convertible
 * markets, displayed prices are per lot and are divided by LotSize again when a request is built.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Input;
using Castle.Core;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.Events;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.ClientApi.Service;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Framework.Tickers;
using Jalvivex.ClientTerminal.Framework.Wpf;
using Jalvivex.ClientTerminal.Part.WpfMessageBoxForm;
using Jalvivex.Common.Data;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Jalvivex.Risks.TraderState;
using NLog;
using static Jalvivex.ClientTerminal.Framework.Strings;

namespace Jalvivex.ClientTerminal.Part.ChartOrderEntryControl
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public class ChartOrderEntryViewModel : AutoNotifyBaseClass, IDisposable, IChartOrderEntryViewModelUi, IChartOrderEntryViewModelBg
    {
        /// <summary>
        /// Rejection messages are shown through this resolver rather than by calling
        /// ShowErrorMessage directly; it and backgroundResolver come from the out parameters of
        /// SetupContextResolution.
        /// </summary>
        private readonly IChartOrderEntryViewModelUi uiResolver;

        private readonly IChartOrderEntryViewModelBg backgroundResolver;

        private readonly IDisposable contextResolverHandle;
        /// <summary>
        /// Ids of orders sent from this panel; SendOrder adds them and the OrderUpdated handler
        /// checks them, both only under locker.
        /// </summary>
        private readonly ISet<string> sentOrders = new HashSet<string>();
        private readonly object locker = new object();
        private readonly ICommand sendOrderCommand;


        private IDataService dataService;
        private IGenericTraderStateProvider<IClientTraderState> segmentTraderStateProvider;
        private IExecutionServiceRouter executionServiceRouter;
        private ICurrentUserService currentUserService;
        private ITradeStateProvider tradeStateProvider;
        private IDestinationsProvider destinationsProvider;
        private IExecutionQueryService executionQueryService;
        private SendOrderMetricsSender metricsSender;
        private IChartOrderEntrySettingsFrontend savedSettings;
        private IExecutionService currentTraderExecutionService;
        private string[] destinationList;
        private bool isSelectedPriceInFocus;
        private string selectedPriceText;
        private ExecutionWarmUpService executionWarmUpService;
        private bool _isLotSizeSelectorVisible;

        protected ChartOrderEntryViewModel(IContextCheckingInterceptor uiContextChecker,
                                           IContextCheckingInterceptor backgroundContextChecker,
                                           IDispatcherProvider uiDispatcher)
        {
            sendOrderCommand = new SendChartOrderCommand(this);
            contextResolverHandle = ContextResolutionUtil.SetupContextResolution(
                uiDispatcher,
                this,
                uiContextChecker,
                backgroundContextChecker,
                out uiResolver,
                out backgroundResolver
            );
            // SetLink removes Pegged for lot-convertible markets and puts it back for other
            // markets.
            SupportedOrderTypes = new ObservableCollection<OrderType>
                                      {
                                          OrderType.Market,
                                          OrderType.Limit,
                                          OrderType.Pegged
                                      };
        }

        public static ChartOrderEntryViewModel Create(IDispatcherProvider uiDispatcher)
        {
            return ContextCheckingProxyCreator.Instance.Create<ChartOrderEntryViewModel,
                                                         IChartOrderEntryViewModelUi,
                                                         IChartOrderEntryViewModelBg>(uiDispatcher);
        }

        public void Dispose()
        {
            // Uses the same ticker and segment that SetLink subscribed with, so the feeds removed
            // here match the ones added.
            if (!string.IsNullOrEmpty(Model.LinkInfo.Ticker))
            {
                dataService.UnsubscribeBidAskQuote(Model.LinkInfo.Ticker,
                                                   OnBidAskQuote);
                dataService.UnsubscribeLevel1Quote(Model.LinkInfo.Ticker,
                                                   OnLevel1Quote);
                executionWarmUpService.UnsubscribeLevel1FromServers(currentUserService.GetLoginOrFailSync(),
                                                                    Model.SegmentId,
                                                                    Model.Ticker);
            }
            Model.PropertyChanged -= OnModelPropertyChanged;
            if (CurrentTraderExecutionService != null)
            {
                CurrentTraderExecutionService.OrderUpdated -= ExecutionServiceOnOrderUpdated;
                CurrentTraderExecutionService.PositionChanged -= OnExecutionQueryServicePositionChanged;
            }
            executionQueryService.PositionUnrealizedChanged -= OnPositionUnrealizedChanged;
            contextResolverHandle.Dispose();
        }

        /// <summary>
        /// Resolved through the router on first use and cached; a null result is not cached, so
        /// later reads ask the router again.
        /// </summary>
        internal IExecutionService CurrentTraderExecutionService
            =>
                currentTraderExecutionService ??
                (currentTraderExecutionService = executionServiceRouter.FindOrAddCurrentTraderExecutionService());

        /// <summary>
        /// Only stored; SendOrder and TryPrepareRequest read ShowConfirmationWindow from it, so
        /// settings must be applied before an order is sent.
        /// </summary>
        public void ApplySettings(IChartOrderEntrySettingsFrontend settings)
        {
            savedSettings = settings;
        }

        public void Init(ChartOrderEntryModel model,
                         IExecutionQueryService executionQueryService,
                         IExecutionServiceRouter executionServiceRouter,
                         ICurrentUserService currentUserService,
                         ITradeStateProvider tradeStateProvider,
                         IDataService dataService,
                         IGenericTraderStateProvider<IClientTraderState> segmentTraderStateProvider,
                         IDestinationsProvider destinationsProvider,
                         ExecutionWarmUpService executionWarmUpService,
                         SendOrderMetricsSender metricsSender)
        {
            // Detaches from an earlier model so that a second Init leaves no handler on the old
            // one.
            if (Model != null)
            {
                Model.PropertyChanged -= OnModelPropertyChanged;
            }
            Model = model;
            Model.PropertyChanged += OnModelPropertyChanged;
            this.executionQueryService = executionQueryService;
            this.executionServiceRouter = executionServiceRouter;
            this.currentUserService = currentUserService;
            this.tradeStateProvider = tradeStateProvider;
            this.segmentTraderStateProvider = segmentTraderStateProvider;
            this.destinationsProvider = destinationsProvider;
            this.dataService = dataService;
            this.executionWarmUpService = executionWarmUpService;
            this.metricsSender = metricsSender;
            // Order and position events are subscribed only when the current user resolves to a
            // trader execution service.
            if (CurrentTraderExecutionService != null)
            {
                CurrentTraderExecutionService.OrderUpdated += ExecutionServiceOnOrderUpdated;
                CurrentTraderExecutionService.PositionChanged += OnExecutionQueryServicePositionChanged;
            }
            this.executionQueryService.PositionUnrealizedChanged += OnPositionUnrealizedChanged;
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Model.Unrealized):
                    // IsNegativeUnrealized is computed from Model.Unrealized, so its binding needs
                    // its own notification.
                    RaisePropertyChanged(nameof(IsNegativeUnrealized));
                    break;
                case nameof(Model.CurrentSizeUnit):
                    // Converts the quantity into the unit just selected. With LotSize 1000, 2500
                    // shares become 2500/1000 = 2.5 lots, rounded to log10(1000) = 3 decimals;
                    // going back, 2.5 lots become 2.5*1000 = 2500 shares, rounded to a whole
                    // number.
                    Model.SelectedQnty = IsLots
                        ? Math.Round(Model.SelectedQnty/Model.LotSize,
                            (int) Math.Log10((double) Model.LotSize))
                        : Math.Round(Model.SelectedQnty*Model.LotSize);
                    break;
            }
        }

        private void OnPositionUnrealizedChanged(object sender, PositionUnrealizedChangedEventArgs e)
        {
            // Unrealized updates for any other symbol or segment are ignored.
            if (Model == null || (e.Unrealized.Symbol != Model.Ticker || e.Unrealized.SegmentId != Model.SegmentId))
            {
                return;
            }
            Model.Unrealized = e.Unrealized.Unrealized;
        }

        public virtual ObservableCollection<OrderType> SupportedOrderTypes { get; private set; }

        private void ExecutionServiceOnOrderUpdated(object sender, OrderUpdatedEventArgs e)
        {
            var readonlyOrder = e.Order;
            // The lock covers only the lookup; the rejection message is built and shown outside
            // it.
            lock (locker)
            {
                if (!sentOrders.Contains(readonlyOrder.Id))
                {
                    return;
                }
            }

            if (readonlyOrder.Status == OrderStatus.Rejected)
            {
                // The server's reject message is used when present; otherwise the display name of
                // RejectReason is shown.
                uiResolver.OnOrderRejected(
                    T("Order rejected by server: {0}",
                        LocalizedString.IsNullOrEmpty(readonlyOrder.RejectMessage)
                            ? DisplayNameHelper.GetEnumValueDisplayName(readonlyOrder.RejectReason)
                            : TMessage(readonlyOrder.RejectMessage)));
            }
        }

        public virtual MajorMarkets Market { get; set; }

        public virtual bool IsLotSizeSelectorVisible
        {
            get { return _isLotSizeSelectorVisible; }
            set
            {
                // Hiding the selector forces lot mode, so a panel without the selector always
                // enters sizes in lots.
                if (!value)
                {
                    IsLots = true;
                }
                _isLotSizeSelectorVisible = value;
            }
        }

        public virtual bool IsPositionInLots { get; set; }

        public virtual bool IsLots
        {
            // Returns false while no model has been set.
            get { return Model?.CurrentSizeUnit == SizeUnits.Lots; }
            set { Model.CurrentSizeUnit = value ? SizeUnits.Lots : SizeUnits.Shares; }
        }

        public virtual ChartOrderEntryModel Model { get; protected set; }

        public bool IsNegativeUnrealized
        {
            get { return Model.Unrealized < 0; }
        }

        public ICommand SendOrderCommand
        {
            get { return sendOrderCommand; }
        }

        public bool IsSelectedPriceFocused
        {
            // Focusing the price box stops the selected price from following the bid. Leaving it
            // with empty text lets it follow again, while a typed price stays fixed.
            get { return isSelectedPriceInFocus; }
            set
            {
                isSelectedPriceInFocus = value;
                if (isSelectedPriceInFocus)
                {
                    Model.SyncSelectedPriceWithBid = false;
                    return;
                }
                if (string.IsNullOrEmpty(selectedPriceText))
                {
                    Model.SyncSelectedPriceWithBid = true;
                }
            }
        }

        public string SelectedPriceText
        {
            get { return selectedPriceText; }
            set
            {
                selectedPriceText = value;
                // Clearing the text while the box is focused also resumes following the bid.
                if (string.IsNullOrEmpty(selectedPriceText) && isSelectedPriceInFocus)
                {
                    Model.SyncSelectedPriceWithBid = true;
                }
            }
        }

        /// <summary>
        /// Returns without a metric if the market is unknown or the user has no trader execution
        /// service. Once past these checks, the finally block always sends one metric, marked
        /// successful only when the send or cover call returned.
        /// </summary>
        public void SendOrder(ChartOrderType type)
        {
            if (Market == MajorMarkets.Unknown)
            {
                logger.Info("Can't send order with unknown market.");
                return;
            }
            if (CurrentTraderExecutionService == null)
            {
                logger.Error("Can't prepare request by non-trader {0}", currentUserService.GetLoginOrFailSync());
                return;
            }
            bool isOrderFromUiSucceeded = false;
            try
            {
                // The cover confirmation shows the current position quantity and average price,
                // not the quantity entered in the panel.
                if (type == ChartOrderType.Cover && savedSettings.ShowConfirmationWindow)
                {
                    decimal selectedQnty = Model.Qnty;
                    double selectedAveragePrice = Model.AveragePrice;
                    var coverConfirmationResult = WpfMessageBox.Show(
                        ThreadPresenterService.GetCurrentThreadPresenter(),
                        T("Cover position?\n\nTicker:\t\t{0}\nMarket:\t\t{1}\nQty:\t\t{2}\nAveragePrice:\t{3}",
                            Model.Ticker, Market, selectedQnty, selectedAveragePrice),
                        T("Cover position confirmation"),
                        MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button1);
                    if (coverConfirmationResult == DialogResult.Cancel)
                    {
                        return;
                    }
                }

                OrderRequest newOrder = null;
                try
                {
                    if (type == ChartOrderType.Cover)
                    {
                        // Cover builds no request, so no id is recorded and later rejections of it
                        // are not shown by the OrderUpdated handler.
                        CurrentTraderExecutionService.CoverPositionForTicker(Model.LinkInfo.Ticker,
                            Model.SegmentId);
                    }
                    else
                    {
                        // False means the user cancelled the confirmation; the metric is still
                        // reported, as unsuccessful.
                        if (!TryPrepareRequest(type, out newOrder))
                        {
                            return;
                        }
                        CurrentTraderExecutionService.SendOrder(newOrder);
                    }
                    isOrderFromUiSucceeded = true;
                }
                catch (OrderFailedException exception)
                {
                    // A synchronous failure is shown at once, and no id is recorded.
                    uiResolver.OnOrderRejected(T("Order rejected: {0}",
                        DisplayNameHelper.GetEnumValueDisplayName(exception.Reason)));
                    return;
                }
                // newOrder is set here because the non-cover path returned earlier whenever
                // TryPrepareRequest failed.
                if (type != ChartOrderType.Cover)
                {
                    lock (locker)
                    {
                        sentOrders.Add(newOrder.OrderId);
                    }
                }
            }
            finally
            {
                metricsSender.SendMetric(SendOrderMetricsSender.OrderProducingWay.ChartPanel, isOrderFromUiSucceeded);
            }
        }

        private void ShowErrorMessage(string message)
        {
            WpfMessageBox.Show(ThreadPresenterService.GetCurrentThreadPresenter(),
                message,
                T("Order rejected"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Error,
                MessageBoxDefaultButton.Button1);
        }

        void IChartOrderEntryViewModelUi.OnOrderRejected(string message)
        {
            ShowErrorMessage(message);
        }

        public void SetLink(LinkInfo newLinkInfo)
        {
            // Unsubscribes with the ticker still in the model, before LinkInfo is replaced by the
            // new one.
            if (!string.IsNullOrEmpty(Model.Ticker))
            {
                dataService.UnsubscribeBidAskQuote(Model.Ticker,
                                                   OnBidAskQuote);
                dataService.UnsubscribeLevel1Quote(Model.Ticker,
                                                   OnLevel1Quote);
                executionWarmUpService.UnsubscribeLevel1FromServers(currentUserService.GetLoginOrFailSync(),
                                                                    Model.SegmentId,
                                                                    Model.Ticker);
            }
            Model.LinkInfo = newLinkInfo;
            // For an empty ticker, unknown market or empty segment, the link is kept but the model
            // is not reset and no feeds are subscribed.
            if (string.IsNullOrEmpty(newLinkInfo.Ticker) || SymbolUtils.GetMarket(newLinkInfo.Ticker) == MajorMarkets.Unknown ||
                newLinkInfo.SegmentOrMarket == SegmentOrMarket.Empty)
            {
                return;
            }
            Model.Reset();
            Market = SymbolUtils.GetMarket(Model.Ticker);
            // Lot-convertible markets show the position in lots, hide the selector (which forces
            // lots) and drop Pegged. Other markets show the selector and re-add Pegged only if it
            // is missing, so it is never listed twice.
            bool isLotSizeConvertable = MarketsUtils.IsLotSizeConvertable(Market);
            IsPositionInLots = isLotSizeConvertable;
            IsLotSizeSelectorVisible = !isLotSizeConvertable;
            if (isLotSizeConvertable)
            {
                SupportedOrderTypes.Remove(OrderType.Pegged);
            }
            else if (!SupportedOrderTypes.Contains(OrderType.Pegged))
            {
                SupportedOrderTypes.Add(OrderType.Pegged);
            }
            // Cached for GetDestination, which takes the first entry.
            destinationList = destinationsProvider.GetDestinationsList(currentUserService.GetLoginOrFailSync(),
                Market);
            try
            {
                dataService.SubscribeBidAskQuote(newLinkInfo.Ticker, OnBidAskQuote);
                dataService.SubscribeLevel1Quote(newLinkInfo.Ticker, OnLevel1Quote);
                executionWarmUpService.SubscribeLevel1FromServersIfNeeded(currentUserService.GetLoginOrFailSync(),
                                                                          Model.SegmentId,
                                                                          Model.Ticker);
            }
            catch (DataSubscriptionError)
            {
            }
            if (tradeStateProvider != null)
            {
                Model.Update(tradeStateProvider.FindPosition(currentUserService.GetLoginOrFailSync(), Model.Ticker,
                    Model.SegmentId));
            }
        }

        private void OnLevel1Quote(object sender, Level1QuoteEventArgs level1QuoteEventArgs)
        {
            // Sets lot size, formats and increments from each Level 1 quote. With LotSize 100,
            // LotFormat gets log10(100) = 2 zeros ("0.00") and LotIncrement is 1/100 = 0.01. A
            // LotSize of 50 truncates log10 to 1, giving one decimal.
            Model.LotSize = (decimal) level1QuoteEventArgs.Level1Quote.LotSize;
            Model.LotFormat = "0." +
                              new string('0',
                                  (int) Math.Log10((double) Model.LotSize));
            Model.LotIncrement = 1/Model.LotSize;
            // With the selector hidden, prices are per lot: a PriceIncrement of 0.01 and LotSize
            // 100 give 1, so PriceFormat gets CountDecimals(1) = 0 zeros.
            if (!IsLotSizeSelectorVisible)
            {
                Model.PriceIncrement = ((decimal) level1QuoteEventArgs.Level1Quote.PriceIncrement)*Model.LotSize;
            }
            else
            {
                Model.PriceIncrement = (decimal) level1QuoteEventArgs.Level1Quote.PriceIncrement;
            }
            Model.PriceFormat = "0." +
                                new string('0',
                                           CountDecimals(Model.PriceIncrement));
        }

        /// <summary>
        /// Multiplies by ten until the fractional part is gone: 0.025 becomes 0.25, 2.5 and 25,
        /// which gives 3. Whole numbers, zero included, give 0.
        /// </summary>
        private static int CountDecimals(decimal value)
        {
            int decimals = 0;
            while (value != decimal.Truncate(value))
            {
                value *= 10;
                decimals++;
            }
            return decimals;
        }

        private bool TryPrepareRequest(ChartOrderType type, out OrderRequest newOrder)
        {
            newOrder = null;
            // Side, price, quantity, order type, destination and size unit are captured before the
            // confirmation opens, so the dialog shows the values that are sent. GetSide throws for
            // Cover, which SendOrder never passes here.
            double selectedPrice = GetPrice(type);
            Side selectedSide = GetSide(type);
            decimal selectedQnty = Model.SelectedQnty;
            OrderType selectedOrderType = Model.OrderType;
            string selectedDestination = GetDestination();
            SizeUnits selectedSizeUnits = Model.CurrentSizeUnit;
            if (savedSettings.ShowConfirmationWindow)
            {
                var ordersConfirmationResult = WpfMessageBox.Show(
                    ThreadPresenterService.GetCurrentThreadPresenter(),
                    T(
                        "Send order?\n\nTicker:\t\t{0}\nMarket:\t\t{1}\nSide:\t\t{2}\nPrice:\t\t{3}\nQty:\t\t{4}\t{5}\nDestination:\t{6}\nOrder type:\t{7}",
                        Model.Ticker,
                        Market,
                        DisplayNameHelper.GetEnumValueDisplayName(selectedSide),
                        selectedPrice.ToString("N"),
                        selectedQnty,
                        selectedSizeUnits,
                        selectedDestination,
                        DisplayNameHelper.GetEnumValueDisplayName(selectedOrderType)),
                    T("Order confirmation"),
                    MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button1);
                if (ordersConfirmationResult == DialogResult.Cancel)
                {
                    return false;
                }
            }
            logger.Info("Chart order clicked for {0}", Model.Ticker);
            newOrder = CurrentTraderExecutionService.CreateOrderRequest(Model.Ticker, Model.SegmentId);
            newOrder.Destination = selectedDestination;
            if (IsLots)
            {
                // In lot mode the quantity goes back to shares: 2.5 lots with LotSize 100 give
                // 250. Otherwise the share count is truncated to a whole number.
                newOrder.DisplayQty = newOrder.Qty = (long) Math.Round(selectedQnty*Model.LotSize);
            }
            else
            {
                newOrder.DisplayQty = newOrder.Qty = (long) selectedQnty;
            }
            newOrder.Side = selectedSide;
            newOrder.OrderType = selectedOrderType;
            if (MarketsUtils.IsLotSizeConvertable(Market))
            {
                // Displayed prices on these markets are per lot, so dividing by LotSize restores
                // the per-share price: 1250 with LotSize 100 becomes 12.5.
                selectedPrice /= (double) Model.LotSize;
            }
            newOrder.TriggerPrice = selectedPrice;
            newOrder.Price = selectedPrice;
            return true;
        }

        private void OnBidAskQuote(object sender, BidAskQuoteEventArgs e)
        {
            // Quotes for any ticker other than the linked one are ignored.
            if (e.Quote.Symbol != Model.LinkInfo.Ticker)
            {
                return;
            }

            if (e.Quote.Bid != null)
            {
                // On lot-convertible markets the bid is scaled to a per-lot price. The selected
                // price follows it only while SyncSelectedPriceWithBid is set.
                if (MarketsUtils.IsLotSizeConvertable(e.Quote.Market))
                {
                    Model.BidPrice = e.Quote.Bid.Price*(double) Model.LotSize;
                    if (Model.SyncSelectedPriceWithBid)
                        Model.SelectedPrice = e.Quote.Bid.Price*(double) Model.LotSize;
                }
                else
                {
                    Model.BidPrice = e.Quote.Bid.Price;
                    if (Model.SyncSelectedPriceWithBid)
                        Model.SelectedPrice = e.Quote.Bid.Price;
                }
            }

            if (e.Quote.Ask != null)
            {
                if (MarketsUtils.IsLotSizeConvertable(e.Quote.Market))
                {
                    Model.AskPrice = e.Quote.Ask.Price*(double) Model.LotSize;
                }
                else
                {
                    Model.AskPrice = e.Quote.Ask.Price;
                }
            }
            // The trader state is looked up by segment, the quote's market and the login.
            // AskBidCalculate runs only when a state is found.
            var segmentMarketAndLogin = new SegmentMarketAndLogin(Model.SegmentId, e.Quote.Market,
                currentUserService.GetLoginOrFailSync());
            IClientTraderState traderState = segmentTraderStateProvider.Find(segmentMarketAndLogin);
            if (traderState != null)
            {
                Model.AskBidCalculate(traderState);
            }
        }

        private string GetDestination()
        {
            // Falls back to the market's name, with a warning, when no destinations were loaded
            // for the market.
            if (destinationList != null && destinationList.Length != 0)
            {
                return destinationList[0];
            }
            logger.Warn("Can not find destination for market {0}", Market);
            return Market.ToString();
        }

        private Side GetSide(ChartOrderType type)
        {
            switch (type)
            {
                case ChartOrderType.Sell:
                    return Side.Sell;
                case ChartOrderType.Buy:
                    return Side.Buy;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        private double GetPrice(ChartOrderType type)
        {
            // Limit and pegged orders use the entered price as is, which on lot-convertible
            // markets is already per lot.
            if (Model.OrderType != OrderType.Market)
            {
                return Model.SelectedPrice;
            }
            var price = 0.0;
            switch (type)
            {
                case ChartOrderType.Sell:
                    price = Model.SellPrice;
                    break;
                case ChartOrderType.Buy:
                    price = Model.BuyPrice;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
            // Market orders use SellPrice or BuyPrice, scaled here to per lot so that the division
            // in TryPrepareRequest returns the same value: 12.5 with LotSize 100 becomes 1250 and
            // then 12.5 again.
            if (MarketsUtils.IsLotSizeConvertable(Market))
            {
                price *= (double) Model.LotSize;
            }
            return price;
        }

        private void OnExecutionQueryServicePositionChanged(object sender, PositionChangedEventArgs e)
        {
            // Position changes for any other symbol or segment are ignored.
            if (e.Position.Symbol != Model.Ticker || e.Position.SegmentId != Model.SegmentId)
            {
                return;
            }
            Model.Update(e.Position);
        }

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
    }
}
