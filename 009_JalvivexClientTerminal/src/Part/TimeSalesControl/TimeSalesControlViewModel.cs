/*
 * Turns a model's stream of market prints and bid/ask quotes into capped, newest-first display
 * rows for a time-and-sales view, with filters by row kind. Model events reach handlers through
 * backgroundResolver. There a generator builds one row per event and puts it on a buffered queue.
 * The queue hands batches to InsertRecords through uiResolver, which adds each row to the combined
 * list and to the print or bid/ask list. Two formatters, one for prints and one for bid/ask rows,
 * hold size units and lot display options, taken from settings or forced by the ticker's market,
 * and any redraw request from either refreshes every shown row. Attach must run before model
 * events flow, and Dispose removes those subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.Events;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Utils.Extensions;
using NLog;
using static Jalvivex.ClientTerminal.Framework.Threading.Resolution.ContextResolutionUtil;
using static Jalvivex.Common.Utils.MarketsUtils;
using static Jalvivex.Common.Utils.Property;
using static Jalvivex.Common.Utils.SymbolUtils;

namespace Jalvivex.ClientTerminal.Part.TimeSalesControl
{
    [Castle.Core.Interceptor(typeof (AutoNotifyPropertyChangedInterceptor))]
    public abstract class TimeSalesControlViewModel
        : AutoNotifyBaseClass, ITimeSalesControlViewModelUI, ITimeSalesControlViewModelBg,
            ISettingsAware<ITimeSalesControlSettingsFrontend>, ISettingsAware, IDisposable
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private const int ShowingLinesCount = 500;
        /// <summary>
        /// Passed to the BufferedQueue below; rows queued by the background handlers are handed to
        /// InsertRecords in batches through its Dequeued event.
        /// </summary>
        private const int UpdateIntervalMs = 50;

        private TimeSalesControlModel model;
        /// <summary>
        /// Proxies produced by SetupContextResolution. Handlers are subscribed through them rather
        /// than on this instance directly, so the calls go through the UI or background context
        /// checking set up in the constructor.
        /// </summary>
        private readonly ITimeSalesControlViewModelUI uiResolver;
        private readonly ITimeSalesControlViewModelBg backgroundResolver;
        private readonly IDisposable contextResolverHandle;

        private readonly SizesPricesFormatter printFormatter;
        private readonly SizesPricesFormatter baqFormatter;
        private readonly ExtendedSettingsApplier<ITimeSalesControlSettingsFrontend> settingsApplier;
        private readonly TimeSalesDataViewModelGenerator rowsFiller;

        /// <summary>
        /// The three lists share the same row objects: every inserted row goes into allRecords and
        /// into exactly one of printRecords or bidaskRecords, chosen by IsBidAsk. Records points at
        /// one of them, or at null, as SetFilter decides.
        /// </summary>
        private readonly ObservableCollection<TimeSalesRecordViewModel> allRecords
            = new ObservableCollection<TimeSalesRecordViewModel>();
        private readonly ObservableCollection<TimeSalesRecordViewModel> printRecords
            = new ObservableCollection<TimeSalesRecordViewModel>();
        private readonly ObservableCollection<TimeSalesRecordViewModel> bidaskRecords
            = new ObservableCollection<TimeSalesRecordViewModel>();

        private readonly BufferedQueue<TimeSalesRecordViewModel> updatesQueue;
        /// <summary>
        /// Guards all three lists during inserts and clears, and while OnRedrawRequired takes its
        /// snapshot.
        /// </summary>
        private readonly object recordsLock = new object();

        protected TimeSalesControlViewModel(IContextCheckingInterceptor uiContextChecker,
            IContextCheckingInterceptor backgroundContextChecker, IDispatcherProvider uiDispatcher)
        {
            // Both redraw events of each formatter go to OnRedrawRequired, so a change of units or
            // lot options on either formatter refreshes the rows currently shown.
            printFormatter = new SizesPricesFormatter(false);
            printFormatter.RedrawPricesRequired += OnRedrawRequired;
            printFormatter.RedrawSizesAndVolumesRequired += OnRedrawRequired;

            baqFormatter = new SizesPricesFormatter(false);
            baqFormatter.RedrawPricesRequired += OnRedrawRequired;
            baqFormatter.RedrawSizesAndVolumesRequired += OnRedrawRequired;

            // The generator is given these same formatter instances, and it passes them into each
            // row it builds.
            rowsFiller = new TimeSalesDataViewModelGenerator(printFormatter, baqFormatter);
            contextResolverHandle = SetupContextResolution<TimeSalesControlViewModel, ITimeSalesControlViewModelUI,
                ITimeSalesControlViewModelBg>(uiDispatcher, this, uiContextChecker, backgroundContextChecker,
                out uiResolver, out backgroundResolver);

            // The unfiltered list is shown until SetFilter picks another.
            Records = allRecords;

            updatesQueue = new BufferedQueue<TimeSalesRecordViewModel>(UpdateIntervalMs);
            // Subscribed through uiResolver, so each dequeued batch is inserted through the
            // UI-side interface.
            updatesQueue.Dequeued += uiResolver.InsertRecords;

            // The three methods are handed to the applier as callbacks: ApplySettings receives the
            // old and new settings, OnSettingsPropertyChanged receives one changed property name,
            // and UnsubscribeFromSettings receives the settings being left.
            settingsApplier = new ExtendedSettingsApplier<ITimeSalesControlSettingsFrontend>(
                ApplySettings, OnSettingsPropertyChanged, UnsubscribeFromSettings);
        }

        /// <summary>
        /// Reverses the subscriptions made in the constructor and in Attach. The model handlers are
        /// removed only if Attach ran, because model stays null until then.
        /// </summary>
        public virtual void Dispose()
        {
            updatesQueue.Dequeued -= uiResolver.InsertRecords;

            if (model != null)
            {
                model.NewLevel1Quote -= backgroundResolver.OnModelNewLevel1Quote;
                model.NewBidAskQuote -= backgroundResolver.OnModelNewBidAskQuote;
                model.NewMarketPrint -= backgroundResolver.OnModelNewMarketPrint;
                model.PropertyChanged -= OnModelPropertyChanged;
            }

            printFormatter.RedrawPricesRequired -= OnRedrawRequired;
            printFormatter.RedrawSizesAndVolumesRequired -= OnRedrawRequired;
            baqFormatter.RedrawPricesRequired -= OnRedrawRequired;
            baqFormatter.RedrawSizesAndVolumesRequired -= OnRedrawRequired;

            settingsApplier.Dispose();
            contextResolverHandle.Dispose();
        }

        /// <summary>
        /// Copies the shown list under recordsLock and refreshes the copy outside the lock, so the
        /// lock is held only for the copy. With Records null (both filters set) nothing is
        /// refreshed. A null entry is skipped, and the whole snapshot is logged as an error.
        /// </summary>
        private void OnRedrawRequired(object sender, EventArgs e)
        {
            var current = Records;
            if (current == null) return;

            List<TimeSalesRecordViewModel> items;
            lock (recordsLock)
            {
                items = new List<TimeSalesRecordViewModel>(current);
            }
            foreach (var item in items)
            {
                item?.Refresh();
                if (item == null)
                {
                    Logger.Error("Null row in records {0}", items.SafeSurroundAndJoin(", ", "[", "]"));
                }
            }
        }

        /// <summary>
        /// Instances come from the context-checking proxy creator, since the class is abstract and
        /// its constructor protected.
        /// </summary>
        public static TimeSalesControlViewModel Create(IDispatcherProvider uiDispatcher)
        {
            return ContextCheckingProxyCreator.Instance.Create<TimeSalesControlViewModel,
                ITimeSalesControlViewModelUI, ITimeSalesControlViewModelBg>(uiDispatcher);
        }

        public ObservableCollection<TimeSalesRecordViewModel> Records { get; private set; }
        public virtual TimeSalesSettingsViewModel SettingsView { get; protected set; }

        /// <summary>
        /// The three quote and print events are routed to background handlers through
        /// backgroundResolver, while PropertyChanged is handled directly on this instance.
        /// </summary>
        public void Attach(TimeSalesControlModel model)
        {
            this.model = model;
            this.model.NewLevel1Quote += backgroundResolver.OnModelNewLevel1Quote;
            this.model.NewBidAskQuote += backgroundResolver.OnModelNewBidAskQuote;
            this.model.NewMarketPrint += backgroundResolver.OnModelNewMarketPrint;
            this.model.PropertyChanged += OnModelPropertyChanged;
        }

        /// <summary>
        /// Level 1 quotes produce no row; they only update both formatters.
        /// </summary>
        void ITimeSalesControlViewModelBg.OnModelNewLevel1Quote(object sender, Level1QuoteEventArgs args)
        {
            printFormatter.UpdateBy(args.Level1Quote);
            baqFormatter.UpdateBy(args.Level1Quote);
        }

        void ITimeSalesControlViewModelBg.OnModelNewBidAskQuote(object sender, BidAskQuoteEventArgs args)
        {
            // The row is built on the calling side and queued, and it reaches the lists only when
            // the queue raises Dequeued.
            var item = rowsFiller.CreateForBidAsk(args.Quote, args.Direction);
            updatesQueue.Enqueue(item);
        }

        void ITimeSalesControlViewModelBg.OnModelNewMarketPrint(object sender, MarketPrintEventArgs args)
        {
            var item = rowsFiller.CreateForMarketPrint(args.Print);
            updatesQueue.Enqueue(item);
        }

        private void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // Only a Ticker change is acted on. The generator forgets its last print, so new-high
            // and new-low marking starts fresh, and all three lists are emptied through
            // uiResolver.
            if (args.PropertyName == NameOf(() => model.Ticker)) 
            {
                rowsFiller.Reset();
                uiResolver.ClearCollections();

                // On markets where lot size is convertible, sizes always show in lots, with
                // fractional lots and lot price, overriding settings. Other markets take all these
                // values from the current settings.
                if (model.Ticker.GetMarket().IsLotSizeConvertable())
                {
                    printFormatter.SizeUnits = SizeUnits.Lots;
                    baqFormatter.SizeUnits = SizeUnits.Lots;
                    printFormatter.ShowFractionalLots = true;
                    baqFormatter.ShowFractionalLots = true;
                    printFormatter.ShowLotPrice = true;
                    baqFormatter.ShowLotPrice = true;
                }

                else RefreshFormattersFromSettings(settingsApplier.Settings);
            }
        }

        /// <summary>
        /// Size units always come from settings. The lot display options come from settings only
        /// for markets that are known and not lot-convertible, so a lot-convertible market keeps
        /// the values forced in OnModelPropertyChanged. Does nothing before any settings are
        /// applied.
        /// </summary>
        private void RefreshFormattersFromSettings(ITimeSalesControlSettingsFrontend settings)
        {
            if (settings == null) return;

            printFormatter.SizeUnits = settings.PrintSizeUnits;
            baqFormatter.SizeUnits = settings.BaqSizeUnits;

            if (!model.Ticker.GetMarket().IsLotSizeConvertable() //- we need it because in case of changing market we don't call OnModelPropertyChanged() method
                && model.Ticker.GetMarket() != Jalvivex.Config.Enums.MajorMarkets.Unknown)
            {
                printFormatter.ShowFractionalLots = settings.ShowFractionalLots;
                baqFormatter.ShowFractionalLots = settings.ShowFractionalLots;
                printFormatter.ShowLotPrice = settings.ShowLotPrice;
                baqFormatter.ShowLotPrice = settings.ShowLotPrice;
            }
        }

        private void UnsubscribeFromSettings(ITimeSalesControlSettingsFrontend oldSettings)
        {
            // Disposes the settings view that ApplySettings built for the settings being left;
            // oldSettings itself is not used.
            SettingsView.Dispose();
        }

        private void ApplySettings(ITimeSalesControlSettingsFrontend oldSettings,
            ITimeSalesControlSettingsFrontend newSettings)
        {
            // A new settings view is made for each applied settings object, and then both
            // formatters are brought in line with it.
            SettingsView = AutoNotifyPropertyChangedProxyCreator.Instance.Create<TimeSalesSettingsViewModel>(newSettings);

            RefreshFormattersFromSettings(newSettings);
        }

        private void OnSettingsPropertyChanged(ITimeSalesControlSettingsFrontend settings, string propertyName)
        {
            // Each handled property updates only the matching formatter values; any other property
            // name is ignored.
            if (propertyName == NameOf(() => settings.PrintSizeUnits))
            {
                printFormatter.SizeUnits = settings.PrintSizeUnits;
            }
            else if (propertyName == NameOf(() => settings.BaqSizeUnits))
            {
                baqFormatter.SizeUnits = settings.BaqSizeUnits;
            }
            else if (propertyName == NameOf(() => settings.ShowFractionalLots))
            {
                printFormatter.ShowFractionalLots = settings.ShowFractionalLots;
                baqFormatter.ShowFractionalLots = settings.ShowFractionalLots;
            }
            else if (propertyName == NameOf(() => settings.ShowLotPrice))
            {
                printFormatter.ShowLotPrice = settings.ShowLotPrice;
                baqFormatter.ShowLotPrice = settings.ShowLotPrice;
            }
        }

        /// <summary>
        /// Maps the flags to a list: ignorePrint alone shows bidaskRecords, ignoreBidAsk alone
        /// shows printRecords, neither shows allRecords, and both shows null. Inserts always reach
        /// every list, so switching only swaps the reference, and rows collected while a list was
        /// hidden appear at once. PropertyChanged is raised only when the reference changes.
        /// </summary>
        public void SetFilter(bool ignorePrint, bool ignoreBidAsk)
        {
            var oldrecords = Records;
            ObservableCollection<TimeSalesRecordViewModel> records;
            if (ignorePrint && ignoreBidAsk)
            {
                records = null;
            }
            else if (ignorePrint)
            {
                records = bidaskRecords;
            }
            else if (ignoreBidAsk)
            {
                records = printRecords;
            }
            else
            {
                records = allRecords;
            }
            if (records == oldrecords)
            {
                return;
            }
            Records = records;
            RaisePropertyChanged(() => Records);
        }

        void ITimeSalesControlViewModelUI.InsertRecords(object sender,
            DequeuedEventArgs<TimeSalesRecordViewModel> records)
        {
            // A row evicted from allRecords can still sit in its kind-specific list, which fills
            // more slowly. For example, after 600 prints, an early bid/ask row may have left
            // allRecords but still be in bidaskRecords, so it is disposed only when that list
            // evicts it too.
            foreach (var rec in records.Dequeued)
            {
                InsertRecordToCollection(allRecords, rec);
                InsertRecordToCollection(rec.IsBidAsk ? bidaskRecords : printRecords, rec);
            }
        }

        private void InsertRecordToCollection(ObservableCollection<TimeSalesRecordViewModel> collection,
            TimeSalesRecordViewModel record)
        {
            // The check runs before the insert, so each list settles at ShowingLinesCount + 1 rows
            // (501), not 500; the evicted oldest row is disposed here once no list holds it.
            lock (recordsLock)
            {
                if (collection.Count > ShowingLinesCount)
                {
                    var item = collection[collection.Count - 1];
                    collection.RemoveAt(collection.Count - 1);
                    if (!allRecords.Contains(item) && !printRecords.Contains(item) && !bidaskRecords.Contains(item))
                    {
                        item.Dispose();
                    }
                }
                collection.Insert(0, record);
            }
        }

        void ITimeSalesControlViewModelUI.ClearCollections()
        {
            // Reached through uiResolver on a ticker change. The three lists empty together under
            // the lock, so no list keeps rows from the old ticker.
            lock (recordsLock)
            {
                allRecords.Clear();
                printRecords.Clear();
                bidaskRecords.Clear();
            }
        }

        /// <summary>
        /// The non-generic interface member returns the same applier as the typed property.
        /// </summary>
        ISettingsApplier Framework.Settings.ISettingsAware.SettingsApplier => SettingsApplier;
        public ISettingsApplier<ITimeSalesControlSettingsFrontend> SettingsApplier => settingsApplier;
    }
}
