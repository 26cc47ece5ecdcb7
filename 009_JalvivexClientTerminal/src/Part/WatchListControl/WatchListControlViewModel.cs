/*
 * Keeps a watch list of tickers in which the settings item list is the source of truth. User
 * actions add or remove settings items, and the ListChanged handler mirrors each change into the
 * row collection and the ticker-to-row map, subscribing or unsubscribing that ticker's data feeds.
 * Quote, print, imbalance and filter callbacks go through the background resolver, which finds the
 * row by symbol and updates it. Most UI-side work goes through the UI resolver set up in the
 * constructor. Attach must run before any row is inserted, because inserting uses the attached
 * services.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Castle.Core;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.Events;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Filter;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Enums;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Filters;

namespace Jalvivex.ClientTerminal.Part.WatchListControl
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public class WatchListControlViewModel : 
        SettingsAwareNotifyPropertyChangedViewModelBase<IWatchListSettingsFrontend>,
        IWatchListControlViewModel, IWatchListControlViewModelUI, IWatchListControlViewModelBg, IFilterUpdatesListener
    {
        /// <summary>
        /// The property name is taken from a lambda, so it stays in step if SelectedRow is renamed.
        /// </summary>
        public static readonly string SelectedRowProperty = Common.Utils.Property.NameOf<WatchListControlViewModel, Level1Row>(m => m.SelectedRow);
        /// <summary>
        /// Virtual so the interceptor declared on the class can intercept the setter; HighlightRow,
        /// DeleteRows and SetTickerSelection all change selection through it.
        /// </summary>
        public virtual Level1Row SelectedRow { get; set; }
        /// <summary>
        /// These service fields stay null until Attach sets them once.
        /// </summary>
        private IDataService dataService;
        private ISymbolsService symbolsService;
        private IEasyToBorrowService easyToBorrowService;
        private ICurrentUserService currentUserService;
        private ITradingModeIdentity tradingModeIdentity;
        private IFilterService filterService;

        /// <summary>
        /// Both resolvers come from SetupContextResolution in the constructor; explicit interface
        /// members are called through them rather than on this directly.
        /// </summary>
        private readonly IWatchListControlViewModelUI uiResolver;
        private readonly IWatchListControlViewModelBg backgroundResolver;
        private readonly IDisposable contextResolverHandle;

        /// <summary>
        /// Concurrent because the background handlers read it while UI-side methods add and remove
        /// entries; InsertTickerIntoModel and RemoveRowFromModelAt keep it in step with
        /// watchListRows.
        /// </summary>
        private readonly ConcurrentDictionary<string, Level1Row> tickersToRows = new ConcurrentDictionary<string, Level1Row>();

        // must be initialized here, as it is used by the UI binding even if viewmodel is not attached with it's services.
        private readonly ObservableCollection<Level1Row> watchListRows = new ObservableCollection<Level1Row>();

        /// <summary>
        /// Protected, so instances come from Create, which builds the context-checking proxy around
        /// this class.
        /// </summary>
        protected WatchListControlViewModel(
            IContextCheckingInterceptor uiContextChecker,
            IContextCheckingInterceptor backgroundContextChecker,
            IDispatcherProvider uiDispatcher)
        {
            // The returned handle is disposed in Dispose, after the rows have been unsubscribed
            // through uiResolver.
            contextResolverHandle = ContextResolutionUtil.SetupContextResolution(
                uiDispatcher,
                this,
                uiContextChecker,
                backgroundContextChecker,
                out uiResolver,
                out backgroundResolver);
        }

        public static WatchListControlViewModel Create(IDispatcherProvider uiDispatcher)
        {
            return ContextCheckingProxyCreator.Instance.Create<WatchListControlViewModel, IWatchListControlViewModelUI, IWatchListControlViewModelBg>(uiDispatcher);
        }

        public ObservableCollection<Level1Row> WatchListRows
        {
            get { return watchListRows; }
        }

        /// <summary>
        /// A second call throws InvalidOperationException before anything is assigned; the
        /// SubscriptionError handler and the filter listener added here are both removed in
        /// Dispose.
        /// </summary>
        public void Attach(IDataService dataService, ISymbolsService symbolsService, IFilterService filterService, IEasyToBorrowService easyToBorrowService, ICurrentUserService currentUserService, ITradingModeIdentity tradingModeIdentity)
        {
            if (this.dataService != null
                || this.symbolsService != null
                || this.easyToBorrowService != null
                || this.currentUserService != null
                || this.tradingModeIdentity != null)
            {
                throw new InvalidOperationException("Attach can be called only once.");
            }

            this.dataService = dataService;
            this.symbolsService = symbolsService;
            this.easyToBorrowService = easyToBorrowService;
            this.currentUserService = currentUserService;
            this.tradingModeIdentity = tradingModeIdentity;
            dataService.SubscriptionError += OnDataServiceSubscriptionError;
            this.filterService = filterService;
            this.filterService.AddListener(this);
        }

        /// <summary>
        /// Errors for tickers not in the map are ignored; for a watched ticker the event carries
        /// the original args and the row is marked at Error level.
        /// </summary>
        public void OnDataServiceSubscriptionError(SubscriptionErrorEventArgs args)
        {
            Level1Row row;
            if (tickersToRows.TryGetValue(args.Ticker, out row))
            {
                SubscriptionErrorStateChanged?.Invoke(this, args);
                row.SetError(args.GetMessage(), ErrorLevel.Error);
            }
        }

        #region Support of client watch list

        /// <summary>
        /// Duplicates collapse in the set and already-watched tickers are removed: input {A, A, B}
        /// with A watched adds only B. Items are added in set enumeration order, which need not
        /// match input order.
        /// </summary>
        public void AddTickerRange(IEnumerable<string> tickers)
        {
            var notWatchedTickers = new HashSet<string>(tickers);
            notWatchedTickers.ExceptWith(tickersToRows.Keys);

            notWatchedTickers.ForEach(AddTickerIntoSettings);
        }

        public void AddTicker(string ticker)
        {
            uiResolver.AddOrHighlightExisting(ticker);
        }

        /// <summary>
        /// An existing ticker is only selected and is never added twice; a new one goes through the
        /// settings list, not straight into the rows.
        /// </summary>
        void IWatchListControlViewModelUI.AddOrHighlightExisting(string ticker)
        {
            Level1Row row;
            if (tickersToRows.TryGetValue(ticker, out row))
            {
                HighlightRow(row);
                return;
            }

            AddTickerIntoSettings(ticker);
        }

        private void AddTickerIntoSettings(string ticker)
        {
            // No row is created here; the row appears when Settings.Items raises ListChanged with
            // ItemAdded, which OnListInSettingsChanged turns into InsertTickerIntoModel.
            Settings.Items.Add(new WatchListItem { Ticker = ticker });
        }

        public void PasteTickers()
        {
            string text = Clipboard.GetText();
            // Known symbols have the form title~market and are grouped into title to markets, e.g.
            // ABC~N and ABC~Q give ABC → {N, Q}.
            Dictionary<string, IEnumerable<string>> titleToMarketDict = symbolsService.GetGlobalTickerList()
                .Select(i => i.Symbol.Split('~'))
                .GroupBy(p => p[0])
                .ToDictionary(g => g.Key, g => g.Select(p => p[1]));

            // Pasted text is split on line breaks, tabs, commas and semicolons, then each token is
            // expanded against the known symbols. Example: "abc, XYZ~n" with known ABC~N, ABC~Q
            // and XYZ~N yields ABC~N, ABC~Q and XYZ~N.
            var newTickers = text
                .Split('\r', '\n', '\t', ',', ';')
                .Select(s => s.Trim())
                .Where(s => s != "")
                .SelectMany(t => ComplementTicker(t, titleToMarketDict))
                .Distinct();

            AddTickerRange(newTickers);
        }

        /// <summary>
        /// The exact title is tried first, then its upper-case form. A given market is upper-cased
        /// and yielded only if known; with no market, every known market of the title is yielded.
        /// An unknown title yields nothing. Only a two-part token counts as having a market, so
        /// A~B~C is treated as title A with no market.
        /// </summary>
        private static IEnumerable<string> ComplementTicker(string ticker, Dictionary<string, IEnumerable<string>> knownTickers)
        {
            var tickerParts = ticker.Split('~');
            string title = tickerParts[0];
            string market = tickerParts.Length == 2 ? tickerParts[1] : null;

            IEnumerable<string> markets;
            if (!knownTickers.TryGetValue(title, out markets))
            {
                title = title.ToUpper();
                knownTickers.TryGetValue(title, out markets);
            }

            if (markets != null)
            {
                if (!string.IsNullOrEmpty(market))
                {
                    market = market.ToUpper();
                    if (markets.Contains(market))
                    {
                        yield return $"{title}~{market}";
                    }
                }
                else
                {
                    foreach (var newMarket in markets)
                    {
                        yield return $"{title}~{newMarket}";
                    }
                }
            }
        }

        /// <summary>
        /// Selection is cleared before the rows go away, and the error check afterwards may
        /// resubscribe a failed row or signal that no error rows remain.
        /// </summary>
        public void DeleteRows(List<Level1Row> rows)
        {
            SelectedRow = null;
            uiResolver.DeleteRowsFromSettings(rows);
            CheckErrorRows();
        }

        #endregion

        /// <summary>
        /// Raised with the error args when a watched ticker fails, and with null args once no Error
        /// or Warning rows remain.
        /// </summary>
        public event EventHandler<SubscriptionErrorEventArgs> SubscriptionErrorStateChanged;

        private void CheckErrorRows()
        {
            var errorRows = TryResubscribeErrorRows();
            if (errorRows.Count == 0)
                SubscriptionErrorStateChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Only the first Error or Warning row is retried per call; on success its error is cleared
        /// and it is dropped from the result. Example: three error rows with the first
        /// resubscribing returns two, so CheckErrorRows raises nothing.
        /// </summary>
        private List<Level1Row> TryResubscribeErrorRows()
        {
            var errorRows = watchListRows
                .Where(row => row.ErrorLevel == ErrorLevel.Error || row.ErrorLevel == ErrorLevel.Warning)
                .ToList();

            var errorRow = errorRows.FirstOrDefault();
            if (errorRow != null && TrySubscribe(errorRow.Ticker))
            {
                errorRow.SetError(new Common.Utils.LocalizedString(), ErrorLevel.None);
                errorRows.Remove(errorRow);
            }
            return errorRows;
        }

        /// <summary>
        /// Relies on watchListRows and Settings.Items sharing the same order. Each removal from
        /// settings fires ItemDeleted, which removes the row too, so the next IndexOf sees the
        /// shifted positions. On a ticker mismatch the error is logged but the item at that index
        /// is still removed.
        /// </summary>
        void IWatchListControlViewModelUI.DeleteRowsFromSettings(List<Level1Row> rows)
        {
            foreach (var row in rows)
            {
                var indexInWL = watchListRows.IndexOf(row);
                var rowsInSettings = Settings.Items;
                var itemInSettings = rowsInSettings[indexInWL];

                if (itemInSettings.Ticker != row.Ticker)
                {
                    logger.Error("Fail to remove row because of the inconsistency between settings and UI (ticker {0})",
                        row.Ticker);
                }
                rowsInSettings.Remove(itemInSettings);

            }
        }

        #region social methods

        /// <summary>
        /// The callers pass symbolsService as the ticker info provider.
        /// </summary>
        private static Level1Row CreateNewRow(string newTicker, ITickerInfoProvider tickerInfoProvider, IEasyToBorrowService easyToBorrowService, ICurrentUserService currentUserService, ITradingModeIdentity tradingModeIdentity)
        {
            return Level1Row.Create(newTicker, new SizesPricesFormatter(true), tickerInfoProvider, easyToBorrowService, currentUserService, tradingModeIdentity);
        }

        private void HighlightRow(Level1Row row)
        {
            SelectedRow = row;
        }

        #endregion
        
        #region Settings as source

        protected override void UnsubscribeFromSettings(IWatchListSettingsFrontend oldSettings)
        {
            // Removes the handler that ApplySettings attached, so an old settings object no longer
            // drives this model.
            oldSettings.Items.ListChanged -= uiResolver.OnListInSettingsChanged;
        }

        protected override void ApplySettings(IWatchListSettingsFrontend oldSettings, IWatchListSettingsFrontend newSettings)
        {
            // The handler is attached before the reload, so later list changes are mirrored on top
            // of the freshly rebuilt rows.
            newSettings.Items.ListChanged += uiResolver.OnListInSettingsChanged;
            uiResolver.ReloadModelFromSettings();
        }

        void IWatchListControlViewModelUI.InsertTickerIntoModel(int index, string ticker)
        {
            Level1Row newRow = CreateNewRow(ticker, symbolsService, easyToBorrowService, currentUserService, tradingModeIdentity);
            // order of statements is important - do not put TrySubscribe before listeners are added
            watchListRows.Insert(index, newRow);
            // The row is registered before TrySubscribe, so callbacks arriving as soon as a feed
            // is subscribed find it instead of being logged and dropped. The indexer overwrites,
            // so a ticker inserted twice maps to the newer row.
            tickersToRows[ticker] = newRow;
            TrySubscribe(ticker);
        }

        /// <summary>
        /// If any of the four subscriptions throws DataSubscriptionError, all four are unsubscribed
        /// to undo the partial set and false is returned; other exceptions propagate.
        /// </summary>
        private bool TrySubscribe(string ticker)
        {
            try
            {
                dataService.SubscribeLevel1Quote(ticker, OnLevel1Quote);
                dataService.SubscribeBidAskQuote(ticker, OnBidAskQuote);
                dataService.SubscribeMarketPrint(ticker, HandleMarketPrint);
                dataService.SubscribeImbalances(ticker, OnImbalanceUpdate);
                return true;
            }
            catch (DataSubscriptionError)
            {
                Unsubscribe(ticker);
                return false;
            }
        }

        /// <summary>
        /// The same handler delegates as in TrySubscribe are passed, so each unsubscribe matches
        /// the handler that was registered.
        /// </summary>
        private void Unsubscribe(string ticker)
        {
            dataService.UnsubscribeLevel1Quote(ticker, OnLevel1Quote);
            dataService.UnsubscribeBidAskQuote(ticker, OnBidAskQuote);
            dataService.UnsubscribeMarketPrint(ticker, HandleMarketPrint);
            dataService.UnsubscribeImbalances(ticker, OnImbalanceUpdate);
        }

        /// <summary>
        /// Only the feeds are detached; the rows stay in the collection and the map.
        /// </summary>
        void IWatchListControlViewModelUI.UnsubscribeRows()
        {
            foreach (Level1Row row in watchListRows)
            {
                Unsubscribe(row.Ticker);
            }
        }

        void IWatchListControlViewModelUI.DeleteAllRows()
        {
            // Index 0 is removed repeatedly through RemoveRowFromModelAt, so each row is
            // unsubscribed and leaves the map as well as the collection.
            while (watchListRows.Count > 0)
            {
                uiResolver.RemoveRowFromModelAt(0);
            }
        }

        #endregion

        #region Linkage

        public string GetSelectedSymbol()
        {
            Level1Row row = SelectedRow;
            // An empty string, not null, stands for no selection.
            return row == null ? string.Empty : row.Ticker;
        }

        /// <summary>
        /// A null or unknown symbol leaves row null, which clears the selection; passing "ZZZ" when
        /// it isn't watched deselects everything.
        /// </summary>
        public void SetTickerSelection(string symbol)
        {
            Level1Row row = null;
            if (symbol != null)
                tickersToRows.TryGetValue(symbol, out row);

            HighlightRow(row);
        }

        #endregion

        public override void Dispose()
        {
            // Runs through uiResolver, so it has to come before the resolver handle is disposed.
            uiResolver.UnsubscribeRows();
            contextResolverHandle.Dispose();
            // These null checks let Dispose skip unhooking when Attach never ran.
            if (dataService != null)
                dataService.SubscriptionError -= OnDataServiceSubscriptionError;
            filterService?.RemoveListener(this);
            base.Dispose();
        }

        #region Event management methods

        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        void IWatchListControlViewModelUI.OnListInSettingsChanged(object sender, ListChangedEventArgs e)
        {
            // Reset rebuilds everything, while add, delete and move touch one position; other
            // change types, such as ItemChanged, are ignored.
            switch (e.ListChangedType)
            {
                case ListChangedType.Reset:
                    uiResolver.ReloadModelFromSettings();
                    break;
                case ListChangedType.ItemAdded:
                    {
                        // The ticker is read back from the settings item at the reported index.
                        uiResolver.InsertTickerIntoModel(e.NewIndex, Settings.Items[e.NewIndex].Ticker);
                        break;
                    }
                case ListChangedType.ItemDeleted:
                    {
                        // For a deletion NewIndex is the position the item had, which matches the
                        // row at the same index.
                        uiResolver.RemoveRowFromModelAt(e.NewIndex);
                        break;
                    }

                case ListChangedType.ItemMoved:
                    {
                        uiResolver.MoveRow(e.OldIndex, e.NewIndex);
                        break;
                    }
            }
        }

        void IWatchListControlViewModelUI.ReloadModelFromSettings()
        {
            // The selection is saved as a ticker before the rows are destroyed and restored
            // afterwards; if that ticker is no longer in settings the selection ends up cleared.
            string lastSelectedSymbol = GetSelectedSymbol();
            uiResolver.DeleteAllRows();
            foreach (var item in Settings.Items)
            {
                // DeleteAllRows has just emptied the map, so with distinct tickers its count
                // equals the number of rows inserted so far and each row is appended in settings
                // order.
                uiResolver.InsertTickerIntoModel(tickersToRows.Count, item.Ticker);
            }
            SetTickerSelection(lastSelectedSymbol);
        }

        void IWatchListControlViewModelUI.RemoveRowFromModelAt(int index)
        {
            string an_unwatched_ticker = watchListRows[index].Ticker;
            Unsubscribe(an_unwatched_ticker); // order of statements is important - removing from listenning before unsubscribing
            // The map entry goes before the row, so updates already in flight for this ticker are
            // logged and dropped rather than applied to a removed row.
            tickersToRows.TryRemove(an_unwatched_ticker, out _);
            watchListRows.RemoveAt(index);
        }

        void IWatchListControlViewModelUI.MoveRow(int oldIndex, int newIndex)
        {
            // Only the collection order changes; the map is keyed by ticker, so it needs no
            // update.
            watchListRows.Move(oldIndex, newIndex);
        }

        private void OnImbalanceUpdate(object sender, ImbalanceUpdateEventArgs args)
        {
            // Each data-service handler passes only the payload on through backgroundResolver; the
            // lookup and update happen in the matching background method.
            backgroundResolver.OnImbalanceUpdated(args.ImbalanceUpdate);
        }

        void IWatchListControlViewModelBg.OnImbalanceUpdated(NYSEImbalanceUpdate update)
        {
            string ticker = update.Symbol;
            // Updates for tickers not in the map, such as ones removed while an update was in
            // flight, are logged at Warn level and dropped; the three handlers below follow the
            // same rule.
            if (!tickersToRows.TryGetValue(ticker, out Level1Row row))
            {
                logger.Warn("Watch list is not subscribed for ticker {0}, but recieves ImbalanceUpdate for that ticker.", ticker);
                return;
            }

            row.UpdateImbalanceUpdate(update);
        }


        private void OnLevel1Quote(object sender, Level1QuoteEventArgs args)
        {
            backgroundResolver.OnLevel1QuoteRecieved(args.Level1Quote);
        }

        void IWatchListControlViewModelBg.OnLevel1QuoteRecieved(Level1Quote level1Quote)
        {
            string ticker = level1Quote.Symbol;
            if (!tickersToRows.TryGetValue(ticker, out Level1Row row))
            {
                logger.Warn("Watch list is not subscribed for ticker {0}, but recieves L1Q for that ticker.", ticker);
                return;
            }

            row.UpdateLevel1Quote(level1Quote);
        }

        private void OnBidAskQuote(object sender, BidAskQuoteEventArgs args)
        {
            backgroundResolver.OnBidAskQuoteRecieved(args.Quote);
        }
        void IWatchListControlViewModelBg.OnBidAskQuoteRecieved(BidAskQuote bidAskQuote)
        {
            string ticker = bidAskQuote.Symbol;
            if (!tickersToRows.TryGetValue(ticker, out Level1Row row))
            {
                logger.Warn("Watch list is not subscribed for ticker {0}, but recieves BidAskQuote for that ticker.", ticker);
                return;
            }

            row.UpdateBidAskQuote(bidAskQuote);
        }

        private void HandleMarketPrint(object sender, MarketPrintEventArgs args)
        {
            backgroundResolver.OnMarketPrintRecieved(args.Print);
        }

        void IWatchListControlViewModelBg.OnMarketPrintRecieved(MarketPrint marketPrint)
        {
            string ticker = marketPrint.Symbol;
            if (!tickersToRows.TryGetValue(ticker, out Level1Row row))
            {
                logger.Warn("Watch list is not subscribed for ticker {0}, but recieves MarketPrint for that ticker.", ticker);
                return;
            }

            row.UpdateLastPrint(marketPrint);
        }

        #endregion

        /// <summary>
        /// Filter updates are handed straight to the background resolver.
        /// </summary>
        public void HandleFilterUpdate(FilterResponse update)
        {
            backgroundResolver.OnFilterResponseRecieved(update);
        }

        void IWatchListControlViewModelBg.OnFilterResponseRecieved(FilterResponse update)
        {
            // Runs on its own task because the highlight is held with Thread.Sleep, which blocks
            // that task's thread for the whole interval.
            Task.Factory.StartNew(() =>
            {
                Level1Row row;
                if (tickersToRows.TryGetValue(update.Symbol, out row))
                {
                    // Example: SharesHigh 10, SharesLow 5 and price 11 set IsMaximumUpdated for
                    // one second and leave the minimum flag alone; a ticker not in the map does
                    // nothing.
                    double price = (double)update.Values[FilterParameter.Price];

                    // Both checks use the price filter value; a new high lights first, then a new
                    // low after a further second.
                    if (row.SharesHigh < price)
                    {
                        row.IsMaximumUpdated = true;
                        Thread.Sleep(NewHighNewLowHighlightInterval);
                        row.IsMaximumUpdated = false;
                    }
                    if (row.SharesLow > price)
                    {
                        row.IsMinimumUpdated = true;
                        Thread.Sleep(NewHighNewLowHighlightInterval);
                        row.IsMinimumUpdated = false;
                    }
                }
            });
        }

        /// <summary>
        /// Milliseconds that each new-high or new-low flag stays set.
        /// </summary>
        private const int NewHighNewLowHighlightInterval = 1000;
    }
}
