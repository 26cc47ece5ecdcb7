/*
 * Holds one ticker's level-one market data as a grid row. Quote, print and imbalance data arrive
 * through the Update methods, which write raw numbers into protected setters. Each setter stores
 * its value, raises a notification for a getter-only formatted twin and, for some values,
 * recomputes a derived percentage. The formatted twins ask the shared SizesPricesFormatter on
 * every read, so when the formatter asks for a redraw the row only re-raises their notifications.
 * Rows come from the static Create methods, which build an intercepting proxy and then hand in the
 * services; ApplyServices must run before any symbol lookup, because that lookup uses the
 * services.
 */
using System;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Enums;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Wpf.Converters;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientTerminal.Part.CommonRowControl.Model
{
	/// <summary>
	/// Castle proxies can intercept only virtual members. The getter-only formatted properties are
	/// not virtual, so their notifications come from explicit RaisePropertyChanged calls in the
	/// setters of the raw values they format.
	/// </summary>
	[Castle.Core.Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public abstract class Level1Row : AutoNotifyBaseClass
    {
        /// <summary>
        /// Shared formatter that turns raw numbers into FormattablePrice and FormattableSize
        /// values. The constructor subscribes to its two redraw events, and the Ticker setter
        /// copies the symbol into it.
        /// </summary>
        private readonly SizesPricesFormatter formatter;
        /// <summary>
        /// These four services stay null until ApplyServices runs; OnSymbolChanged dereferences
        /// them, so it must not run before that.
        /// </summary>
        private ITickerInfoProvider tickerInfoProvider;
        private IEasyToBorrowService easyToBorrowService;
        private ICurrentUserService currentUserService;
        private ITradingModeIdentity tradingModeIdentity;
        private string ticker;
        /// <summary>
        /// Raw values behind the virtual properties below; each custom setter writes one of these
        /// and then raises the name of the matching formatted property.
        /// </summary>
        private long sharesBidSize;
        private long sharesAskSize;
        private long sharesTradeSize;
        private long sharesVolume;
        /// <summary>
        /// Rounded to two decimals by UpdateImbalanceVolumePercent, and never negative when
        /// computed there, because the imbalance is taken as an absolute value.
        /// </summary>
        private decimal imbalanceVolumePercent;
        private long sharesAverageVolume;
        private long sharesImbalanceVolume;
        private long sharesInitialImbalanceVolume;
        private long sharesPairedVolume;
        private double sharesBidPrice;
        private double sharesAskPrice;
        private double sharesTradePrice;
        private double sharesHigh;
        private double sharesLow;
        private double sharesOpen;
        private double sharesClose;
        /// <summary>
        /// Base for both NetSharesChange and PctChange.
        /// </summary>
        private double previousSharesClose;
        private double netSharesChange;
        private double changeSharesPriceFromOpen;

        #region Helpers

        /// <summary>
        /// Maps the sign of value.CompareTo(baseValue) to a ChangeValue, so any positive or
        /// negative result counts, not only 1 or -1. For example, 10.05 against 10.00 gives
        /// PositiveChange, and 0 against 0 gives ZeroChange.
        /// </summary>
        public ChangeValue ToValueChange<T>(T value, T baseValue)
            where T : IComparable<T>
        {
            var res = value.CompareTo(baseValue);

            return res > 0
                ? ChangeValue.PositiveChange
                : (res < 0
                    ? ChangeValue.NegativeChange
                    : ChangeValue.ZeroChange);
        }

        #endregion Helpers

        #region Ctr

        /// <summary>
        /// Wires the row to the formatter's redraw events so that a format change re-raises every
        /// formatted property. This overload leaves Ticker null and the bid and ask indicators at
        /// their default enum values.
        /// </summary>
        protected Level1Row(SizesPricesFormatter formatter)
	    {
	        this.formatter = formatter;
	        formatter.RedrawSizesAndVolumesRequired += OnFormatterRedrawSizesAndVolumesRequired;
	        formatter.RedrawPricesRequired += OnFormatterRedrawPricesRequired;
	    }

        /// <summary>
        /// Gives the bid and ask indicators a defined starting state (Increasing and ZeroChange)
        /// before the first quote arrives. The ticker goes through its setter, so the formatter
        /// receives it too.
        /// </summary>
        protected Level1Row(string ticker, SizesPricesFormatter formatter)
            : this(formatter)
        {
            Ticker = ticker;
            AskCategory = IncreaseDecreaseCategory.Increasing;
            BidCategory = IncreaseDecreaseCategory.Increasing;
            AskChangeValue = ChangeValue.ZeroChange;
            BidChangeValue = ChangeValue.ZeroChange;
        }

        #endregion Ctr

        #region Static Methods

        /// <summary>
        /// The proxy creator receives the formatter as the constructor argument. Services are
        /// applied right after, and ApplyServices immediately runs the symbol lookup.
        /// </summary>
        public static Level1Row Create(SizesPricesFormatter formatter, ITickerInfoProvider tickerInfoProvider,
            IEasyToBorrowService easyToBorrowService, ICurrentUserService currentUserService,
            ITradingModeIdentity tradingModeIdentity)
        {
            var item = AutoNotifyPropertyChangedProxyCreator.Instance.Create<Level1Row>(formatter);
            item.ApplyServices(tickerInfoProvider, easyToBorrowService, currentUserService, tradingModeIdentity);
            return item;
        }

        /// <summary>
        /// Same as the other overload, but the ticker is passed to the constructor, so the lookup
        /// in ApplyServices runs for that symbol.
        /// </summary>
        public static Level1Row Create(string ticker, SizesPricesFormatter formatter, ITickerInfoProvider tickerInfoProvider,
            IEasyToBorrowService easyToBorrowService, ICurrentUserService currentUserService,
            ITradingModeIdentity tradingModeIdentity)
        {
            var item = AutoNotifyPropertyChangedProxyCreator.Instance.Create<Level1Row>(ticker, formatter);
            item.ApplyServices(tickerInfoProvider, easyToBorrowService, currentUserService, tradingModeIdentity);
            return item;
        }

        #endregion

        #region SERVICES

        /// <summary>
        /// Stores the services and then runs OnSymbolChanged once, so a newly created row gets its
        /// company name and borrow state without waiting for a symbol change.
        /// </summary>
        private void ApplyServices(ITickerInfoProvider tickerInfoProvider,
            IEasyToBorrowService easyToBorrowService,
            ICurrentUserService currentUserService,
            ITradingModeIdentity tradingModeIdentity)
        {
            this.tickerInfoProvider = tickerInfoProvider;
            this.easyToBorrowService = easyToBorrowService;
            this.currentUserService = currentUserService;
            this.tradingModeIdentity = tradingModeIdentity;

            OnSymbolChanged();
        }

        /// <summary>
        /// Refreshes CompanyName and EtbHtb for the current Ticker. CompanyName becomes null when
        /// the description lookup returns null. EtbHtb is set to Unknown at once when the segment
        /// or the trading market cannot be resolved; otherwise it is filled in later, after the
        /// user request completes.
        /// </summary>
        private void OnSymbolChanged()
        {
            CompanyName = tickerInfoProvider.FindTickerDescription(Ticker)?.Name;
            // This code section wants to update ETB/HTB when a row is initially created, and when the symbol is changed on a row.
            var segmentId = SymbolUtils.GetMarket(Ticker);
            if (segmentId == MajorMarkets.Unknown)
            {
                EtbHtb = BorrowState.Unknown;
                return;
            }

            // The trading market is derived from both the segment and the current trading mode.
            var tradingMarket = SegmentIdExtensions.ToTradingMarket(segmentId, tradingModeIdentity.TradingMode);
            if (tradingMarket == TradingMarkets.Unknown)
            {
                EtbHtb = BorrowState.Unknown;
                return;
            }

            // The continuation runs only when GetUserAsync completes successfully; on fault or
            // cancellation EtbHtb keeps its previous value. Ticker is read when the continuation
            // runs, so a symbol change made in between uses the newer ticker.
            currentUserService.GetUserAsync().ContinueWith(t =>
            {
                // The task has already completed at this point, so GetResult returns without
                // blocking.
                var clientInfo = t.GetAwaiter().GetResult();
                // A null result from the borrow lookup is stored as BorrowState.Unknown.
                EtbHtb = easyToBorrowService.FindBorrowState(Ticker, clientInfo.Login, tradingMarket.ToGuid()) ?? BorrowState.Unknown;
            }, System.Threading.Tasks.TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        #endregion SERVICES

        #region Indicators

        /// <summary>
        ///     Payload to indicate if the Bid Size or Price just increased or decreased in this last quote update
        /// </summary>
        public virtual IncreaseDecreaseCategory BidCategory { get; protected set; }

        /// <summary>
        ///     Payload to indicate if the Ask Size or Price just increased or decreased in this last quote update
        /// </summary>
        public virtual IncreaseDecreaseCategory AskCategory { get; protected set; }

		#endregion Indicators

		public static readonly string TickerProperty = Property.NameOf<Level1Row, string>(r => r.Ticker);

        public string Ticker
        {
            get
            {
                return ticker;
            }
            // Ticker is not virtual, and this setter raises no notification of its own; it only
            // keeps the formatter's Ticker equal to the row's.
            protected set
            {
                ticker = value;
                formatter.Ticker = value;
            }
        }

	    public virtual string ErrorMessage { get; protected set; }

		public virtual ErrorLevel ErrorLevel { get; protected set; }

		public static readonly string SharesBidSizeProperty = Property.NameOf<Level1Row, long>(r => r.SharesBidSize);
        /// <summary>
        /// FormattableBidSize has no setter and computes its value from SharesBidSize on every
        /// read, so the setter below raises this name to make bound views read it again. The same
        /// pattern repeats for every size and price pair below.
        /// </summary>
        private static readonly string formattableBidSizeProperty = Property.NameOf<Level1Row, FormattableSize>(r => r.FormattableBidSize);

        public virtual long SharesBidSize
        {
            get
            {
                return sharesBidSize;
            }
            protected set
            {
                sharesBidSize = value;
                RaisePropertyChanged(formattableBidSizeProperty);
            }
        }

        public static readonly string SharesAskSizeProperty = Property.NameOf<Level1Row, long>(r => r.SharesAskSize);
        private static readonly string formattableAskSizeProperty = Property.NameOf<Level1Row, FormattableSize>(r => r.FormattableAskSize);

        public virtual long SharesAskSize
        {
            get
            {
                return sharesAskSize;
            }
            protected set
            {
                sharesAskSize = value;
                RaisePropertyChanged(formattableAskSizeProperty);
            }
        }

        public static readonly string SharesTradeSizeProperty = Property.NameOf<Level1Row, long>(r => r.SharesTradeSize);
        private static readonly string formattableTradeSizeProperty = Property.NameOf<Level1Row, FormattableSize>(r => r.FormattableTradeSize);

        public virtual long SharesTradeSize
        {
            get
            {
                return sharesTradeSize;
            }
            protected set
            {
                sharesTradeSize = value;
                RaisePropertyChanged(formattableTradeSizeProperty);
            }
        }

        public static readonly string SharesVolumeProperty = Property.NameOf<Level1Row, long>(r => r.SharesVolume);
        private static readonly string formattableVolumeProperty = Property.NameOf<Level1Row, FormattableSize>(r => r.FormattableVolume);

        public virtual long SharesVolume
        {
            get
            {
                return sharesVolume;
            }
            protected set
            {
                sharesVolume = value;
                RaisePropertyChanged(formattableVolumeProperty);
                // Volume is the divisor of the imbalance percentage, so every volume change
                // recomputes it.
                UpdateImbalanceVolumePercent();
            }
        }

        public static readonly string SharesAverageVolumeProperty = Property.NameOf<Level1Row, long>(r => r.SharesAverageVolume);
        private static readonly string formattableAverageVolumeProperty = Property.NameOf<Level1Row, FormattableSize>(r => r.FormattableAverageVolume);

        public virtual long SharesAverageVolume
        {
            get
            {
                return sharesAverageVolume;
            }
            protected set
            {
                sharesAverageVolume = value;
                RaisePropertyChanged(formattableAverageVolumeProperty);
            }
        }

        public static readonly string SharesImbalanceVolumeProperty = Property.NameOf<Level1Row, long>(r => r.SharesImbalanceVolume);
        private static readonly string formattableImbalanceVolumeProperty = Property.NameOf<Level1Row, FormattableSize>(r => r.FormattableImbalanceVolume);

        public virtual long SharesImbalanceVolume
        {
            get
            {
                return sharesImbalanceVolume;
            }
            protected set
            {
                sharesImbalanceVolume = value;
                RaisePropertyChanged(formattableImbalanceVolumeProperty);
                // Imbalance volume is the numerator of the same percentage, so it is recomputed
                // here too.
                UpdateImbalanceVolumePercent();
            }
        }

        public static readonly string SharesInitialImbalanceVolumeProperty = Property.NameOf<Level1Row, long>(r => r.SharesInitialImbalanceVolume);
        private static readonly string formattableInitialImbalanceVolumeProperty = Property.NameOf<Level1Row, FormattableSize>(r => r.FormattableInitialImbalanceVolume);

        public virtual long SharesInitialImbalanceVolume
        {
            get
            {
                return sharesInitialImbalanceVolume;
            }
            protected set
            {
                sharesInitialImbalanceVolume = value;
                RaisePropertyChanged(formattableInitialImbalanceVolumeProperty);
            }
        }

        public static readonly string SharesPairedVolumeProperty = Property.NameOf<Level1Row, long>(r => r.SharesPairedVolume);
        private static readonly string formattablePairedVolumeProperty = Property.NameOf<Level1Row, FormattableSize>(r => r.FormattablePairedVolume);

        public virtual long SharesPairedVolume
        {
            get
            {
                return sharesPairedVolume;
            }
            protected set
            {
                sharesPairedVolume = value;
                RaisePropertyChanged(formattablePairedVolumeProperty);
            }
        }

		public static readonly string SharesBidPriceProperty = Property.NameOf<Level1Row, double>(r => r.SharesBidPrice);
		private static readonly string formattableBidProperty = Property.NameOf<Level1Row, FormattablePrice>(r => r.FormattableBid);

        public virtual double SharesBidPrice
        {
            get
            {
                return sharesBidPrice;
            }
            protected set
            {
                sharesBidPrice = value;
                RaisePropertyChanged(formattableBidProperty);
            }
        }

		public static readonly string SharesAskPriceProperty = Property.NameOf<Level1Row, double>(r => r.SharesAskPrice);
        private static readonly string formattableAskProperty = Property.NameOf<Level1Row, FormattablePrice>(r => r.FormattableAsk);

        public virtual double SharesAskPrice
        {
            get
            {
                return sharesAskPrice;
            }
            protected set
            {
                sharesAskPrice = value;
                RaisePropertyChanged(formattableAskProperty);
            }
        }

        public static readonly string SharesTradePriceProperty = Property.NameOf<Level1Row, double>(r => r.SharesTradePrice);
        private static readonly string formattableTradeProperty = Property.NameOf<Level1Row, FormattablePrice>(r => r.FormattableTrade);

        public virtual double SharesTradePrice
        {
            get
            {
                return sharesTradePrice;
            }
            protected set
            {
                sharesTradePrice = value;
                RaisePropertyChanged(formattableTradeProperty);
            }
        }

        public static readonly string SharesHighProperty = Property.NameOf<Level1Row, double>(r => r.SharesHigh);
        private static readonly string formattableHighProperty = Property.NameOf<Level1Row, FormattablePrice>(r => r.FormattableHigh);

        public virtual double SharesHigh
        {
            get
            {
                return sharesHigh;
            }
            protected set
            {
                sharesHigh = value;
                RaisePropertyChanged(formattableHighProperty);
            }
        }

        public static readonly string SharesLowProperty = Property.NameOf<Level1Row, double>(r => r.SharesLow);
        private static readonly string formattableLowProperty = Property.NameOf<Level1Row, FormattablePrice>(r => r.FormattableLow);

        public virtual double SharesLow
        {
            get
            {
                return sharesLow;
            }
            protected set
            {
                sharesLow = value;
                RaisePropertyChanged(formattableLowProperty);
            }
        }

        public static readonly string SharesOpenProperty = Property.NameOf<Level1Row, double>(r => r.SharesOpen);
        private static readonly string formattableOpenProperty = Property.NameOf<Level1Row, FormattablePrice>(r => r.FormattableOpen);

        public virtual double SharesOpen
        {
            get
            {
                return sharesOpen;
            }
            protected set
            {
                sharesOpen = value;
                RaisePropertyChanged(formattableOpenProperty);
            }
        }

        public static readonly string SharesCloseProperty = Property.NameOf<Level1Row, double>(r => r.SharesClose);
        private static readonly string formattableCloseProperty = Property.NameOf<Level1Row, FormattablePrice>(r => r.FormattableClose);

        public virtual double SharesClose
        {
            get
            {
                return sharesClose;
            }
            protected set
            {
                sharesClose = value;
                RaisePropertyChanged(formattableCloseProperty);
            }
        }

        /// <summary>
        /// Formatted values are not cached on the row; a notification is enough for a bound view to
        /// pick up a new value or format. Each GridProperty has a distinct Id, a header text, a
        /// default visibility and order, and the converter types used for display.
        /// </summary>
        [GridProperty(Id = 0, Header = "T(Bid)", IsVisible = false, Order = 100,
            ValueConverter = typeof(FormattablePriceToStringConverter))]
        public FormattablePrice FormattableBid
        {
            get { return formatter.FormatPrice(SharesBidPrice); }
        }

        [GridProperty(Id = 1, Header = "T(Ask)", IsVisible = false, Order = 100,
            ValueConverter = typeof(FormattablePriceToStringConverter))]
        public FormattablePrice FormattableAsk
        {
            get { return formatter.FormatPrice(SharesAskPrice); }
        }

        [GridProperty(Id = 2, Header = "T(Trade)", IsVisible = false, Order = 100,
            ValueConverter = typeof(FormattablePriceToStringConverter))]
        public FormattablePrice FormattableTrade
        {
            get { return formatter.FormatPrice(SharesTradePrice); }
        }

        public FormattableSize FormattableBidSize
        {
            get { return formatter.FormatSize(SharesBidSize); }
        }

        public FormattableSize FormattableAskSize
        {
            get { return formatter.FormatSize(SharesAskSize); }
        }

        public FormattableSize FormattableTradeSize
        {
            get { return formatter.FormatSize(SharesTradeSize); }
        }

        /// <summary>
        /// Times and the exchange id are plain virtual properties written by the update methods;
        /// they have no formatted twin.
        /// </summary>
        public virtual DateTime? BidTime { get; set; }

        public virtual DateTime? AskTime { get; set; }

        public virtual DateTime? TradeTime { get; set; }

        public virtual string TradeExchangeId { get; set; }

        [GridProperty(Id = 3, Header = "T(High)", IsVisible = false, Order = 100,
            ValueConverter = typeof(FormattablePriceToStringConverter))]
        public FormattablePrice FormattableHigh
        {
            get { return formatter.FormatPrice(SharesHigh); }
        }

        [GridProperty(Id = 4, Header = "T(Low)", IsVisible = false, Order = 100,
            ValueConverter = typeof(FormattablePriceToStringConverter))]
        public FormattablePrice FormattableLow
        {
            get { return formatter.FormatPrice(SharesLow); }
        }

        [GridProperty(Id = 5, Header = "T(Open)", IsVisible = false, Order = 100,
            ValueConverter = typeof(FormattablePriceToStringConverter))]
        public FormattablePrice FormattableOpen
        {
            get { return formatter.FormatPrice(SharesOpen); }
        }

        [GridProperty(Id = 6, Header = "T(Close)", IsVisible = false, Order = 100,
            ValueConverter = typeof(FormattablePriceToStringConverter))]
        public FormattablePrice FormattableClose
        {
            get { return formatter.FormatPrice(SharesClose); }
        }

        public static readonly string PreviousSharesCloseProperty = Property.NameOf<Level1Row, double>(r => r.PreviousSharesClose);
        private static readonly string formattablePreviousCloseProperty = Property.NameOf<Level1Row, FormattablePrice>(r => r.FormattablePreviousClose);

        public virtual double PreviousSharesClose
        {
            get
            {
                return previousSharesClose;
            }
            protected set
            {
                previousSharesClose = value;
                RaisePropertyChanged(formattablePreviousCloseProperty);
                // The previous close is the divisor of PctChange, so PctChange is recomputed on
                // every change.
                UpdatePriceChangePercent();
            }
        }

        public static readonly string NetSharesChangeProperty = Property.NameOf<Level1Row, double>(r => r.NetSharesChange);
        private static readonly string formattableNetChangeProperty = Property.NameOf<Level1Row, FormattablePrice>(r => r.FormattableNetChange);

        public virtual double NetSharesChange
        {
            get
            {
                return netSharesChange;
            }
            protected set
            {
                netSharesChange = value;

                RaisePropertyChanged(formattableNetChangeProperty);
                // Keeps PctChange consistent with the new net change and the stored previous
                // close.
                UpdatePriceChangePercent();
            }
        }

        [GridProperty(Id = 7, Header = "T(Previous Close)", IsVisible = true, Order = 3,
            ValueConverter = typeof(FormattablePriceToStringConverter))]
        public FormattablePrice FormattablePreviousClose
        {
            get { return formatter.FormatPrice(PreviousSharesClose); }
        }

        [GridProperty(Id = 8, Header = "T(Net Change)", IsVisible = false, Order = 100,
            ValueConverter = typeof(FormattablePriceToStringConverter),
            HighlightConverter = typeof(CommonRowFormattablePriceHighlightConverter))]
        public FormattablePrice FormattableNetChange
        {
            get
            {
                return formatter.FormatPrice(NetSharesChange);
            }
        }

        /// <summary>
        /// Written only by UpdatePriceChangePercent, already rounded to two decimals.
        /// </summary>
        [GridProperty(Id = 9, Header = "T(% Change)", IsVisible = false, Order = 100,
            ValueConverter = typeof(CommonRowDecimalsFormatter), ValueConverterParameter = "N2",
            HighlightConverter = typeof(CommonRowDecimalsFormatter))]
        public virtual decimal PctChange { get; protected set; }

        /// <summary>
        /// Written by OnSymbolChanged, either at once as Unknown or later from the continuation of
        /// the user request.
        /// </summary>
        public virtual BorrowState EtbHtb { get; set; }

        [GridProperty(Id = 11, Header = "T(Chg From Open)", IsVisible = false, Order = 100,
            ValueConverter = typeof(FormattablePriceToStringConverter),
            HighlightConverter = typeof(CommonRowFormattablePriceHighlightConverter))]
        public FormattablePrice FormattableChangeFromOpen
        {
			get { return formatter.FormatPrice(ChangeSharesPriceFromOpen); }
        }

        [GridProperty(Id = 10, Header = "T(Volume)", IsVisible = true, Order = 2, 
			ValueConverter = typeof(FormattableSizeToStringConverter))]
        public FormattableSize FormattableVolume
        {
            get { return formatter.FormatSize(SharesVolume); }
        }

        public FormattableSize FormattableAverageVolume
        {
            get { return formatter.FormatSize(SharesAverageVolume); }
        }

        public virtual string Section { get; set; }

        public virtual string SectionDesc { get; set; }

        public virtual string LongName { get; set; }

        public virtual string ShortName { get; set; }

        public virtual string LatinName { get; set; }

	    /// <summary>
	    /// Null when the ticker description lookup finds nothing.
	    /// </summary>
	    public virtual string CompanyName { get; set; }

		[GridProperty(Id = 12, Header = "T(% From Open)", IsVisible = false, Order = 100,
			ValueConverter = typeof(CommonRowDoublesFormatter), ValueConverterParameter = "N2",
			HighlightConverter = typeof(CommonRowDoublesFormatter))]
		public virtual double PctChgFromOpen { get; protected set; }

		/// <summary>
		/// Copied from the quote's IsUpTickRuleEnabled flag.
		/// </summary>
		public virtual bool Uptick { get; protected set; }

        [GridProperty(Id = 13, Header = "T(Imbalance Vol)", IsVisible = true, Order = 1,
			ValueConverter = typeof(FormattableSizeToStringConverter))]
        public FormattableSize FormattableImbalanceVolume
        {
            get { return formatter.FormatSize(SharesImbalanceVolume); }
        }

        [GridProperty(Id = 14, Header = "T(Imb Vol%)", IsVisible = true, Order = 0, 
			ValueConverter = typeof(CommonRowDecimalsFormatter), ValueConverterParameter = "N2",
			HighlightConverter = typeof(CommonRowDecimalsFormatter))]
        public virtual decimal ImbalanceVolumePercent
        {
            get { return imbalanceVolumePercent; }
            set
            {
                imbalanceVolumePercent = value;
                // The sign relative to zero drives ImbVolPctChangeValue. Percentages computed by
                // this class give only PositiveChange or ZeroChange, but the public setter also
                // accepts a negative value from outside.
                ImbVolPctChangeValue = ToValueChange(value, 0m);
            }
        }

        public virtual DateTime? ImbalanceTime { get; protected set; }

        public FormattableSize FormattableInitialImbalanceVolume
        {
            get { return formatter.FormatSize(SharesInitialImbalanceVolume); }
        }

        [GridProperty(Id = 15, Header = "T(PairedVolume)", IsVisible = false, Order = 100,
			ValueConverter = typeof(FormattableSizeToStringConverter))]
        public FormattableSize FormattablePairedVolume
        {
            get { return formatter.FormatSize(SharesPairedVolume); }
        }

        
        #region Value changed

        public virtual ChangeValue AskChangeValue { get; protected set; }

        public virtual ChangeValue BidChangeValue { get; protected set; }

        /// <summary>
        ///     Payload to indicate if the Net Change ended up higher or lower than when the last Net Change was published
        /// </summary>
        public virtual ChangeValue NetChangeValue
        {
            // Reports only the sign of the current NetSharesChange; for example, 1.5 gives
            // PositiveChange. Because it is computed on read, its notification has to be raised
            // explicitly by the update code.
            get
            {
                if (NetSharesChange > 0)
                    return ChangeValue.PositiveChange;
                if (NetSharesChange < 0)
                    return ChangeValue.NegativeChange;
                return ChangeValue.ZeroChange;
            }
        }

        /// <summary>
        ///     Payload to indicate if the PctChange ended up higher or lower than when the last PctChange was published
        /// </summary>
        public virtual ChangeValue PctChangeValue
        {
            // Same rule applied to PctChange: for example, -0.25 gives NegativeChange. Its
            // notification is raised from UpdatePriceChangePercent and UpdateLevel1Quote.
            get
            {
                if (PctChange > 0)
                    return ChangeValue.PositiveChange;
                if (PctChange < 0)
                    return ChangeValue.NegativeChange;
                return ChangeValue.ZeroChange;
            }
        }

        /// <summary>
        /// Sign of the latest imbalance volume relative to zero, set in UpdateImbalanceUpdate.
        /// </summary>
        public virtual ChangeValue ImbalanceVolumeChangeValue { get; protected set; }

        public virtual ChangeValue InitialImbalanceChangeValue { get; protected set; }

        public virtual ChangeValue ImbVolPctChangeValue { get; protected set; }

        #endregion

        #region HiLo lights

        /// <summary>
        /// Set by UpdateLastPrint only when a known earlier low or high was exceeded.
        /// </summary>
        public virtual bool IsLowChanged { get; set; }

        public virtual bool IsHighChanged { get; set; }

        public virtual bool IsMinimumUpdated { get; set; }

        public virtual bool IsMaximumUpdated { get; set; }

        #endregion

        public string QuoteFormat { get; private set; }

        public static readonly string ChangeSharesPriceFromOpenProperty = Property.NameOf<Level1Row, double>(r => r.ChangeSharesPriceFromOpen);
        private static readonly string formattableChangeFromOpenProperty = Property.NameOf<Level1Row, FormattablePrice>(r => r.FormattableChangeFromOpen);

        /// <summary>
        /// Copied from the print's NetChangeFromOpen, not derived on the row like NetSharesChange.
        /// </summary>
        public virtual double ChangeSharesPriceFromOpen
        {
            get
            {
                return changeSharesPriceFromOpen;
            }
            protected set
            {
                changeSharesPriceFromOpen = value;
                RaisePropertyChanged(formattableChangeFromOpenProperty);
            }
        }

        #region Methods

        /// <summary>
        /// Changes the symbol, which also updates the formatter, then reruns the company name and
        /// borrow state lookup; ApplyServices must already have run.
        /// </summary>
        public void SetNewTicker(string symbol)
        {
            Ticker = symbol;
            OnSymbolChanged();
        }

        /// <summary>
        /// Stores the message already converted to a localized string, together with its level.
        /// </summary>
        public void SetError(LocalizedString message, ErrorLevel errorLevel)
        {
            ErrorMessage = message.ToLocalized();
            ErrorLevel = errorLevel;
        }

        /// <summary>
        /// Clears the row by passing empty quote, imbalance, print and level-one objects through
        /// the normal update methods. Percentages, change indicators and formatted notifications
        /// are therefore recomputed on the same paths as live data.
        /// </summary>
        public void Reset()
        {
            UpdateBidAskQuote(new BidAskQuote
            {
                Bid = new PriceSizeTime(),
                Ask = new PriceSizeTime(),
            });

            UpdateImbalanceUpdate(new NYSEImbalanceUpdate());

            // Zeroing the previous close before the print makes the print's net change measured
            // against zero, and sends PctChange through its zero-divisor branch.
            PreviousSharesClose = 0;
            UpdateLastPrint(new MarketPrint());

            // The empty Level1Quote also goes through UpdateBy and sets PreviousSharesClose from
            // its own PreviousClose; its nested parts are applied only when they are not null.
            UpdateLevel1Quote(new Level1Quote());
        }

		public void UpdateLevel1Quote(Level1Quote level1Quote)
		{
			try
			{
				// The formatter is updated first, so formatted values read after the setters below
				// already use the new settings.
				formatter.UpdateBy(level1Quote);
				// Previous close is set before the nested print, so NetSharesChange in
				// UpdateLastPrint is taken against the new close.
				PreviousSharesClose = level1Quote.PreviousClose;
				Section = level1Quote.Section;
				SectionDesc = level1Quote.SectionDescription;
				LongName = level1Quote.LongName;
				ShortName = level1Quote.ShortName;
				LatinName = level1Quote.LatName;
				Uptick = level1Quote.IsUpTickRuleEnabled;
				SharesAverageVolume = level1Quote.AvgVolume;

				if (level1Quote.Quote != null)
				{
					// Each nested part is optional; a null part leaves that group's current values
					// untouched.
					UpdateBidAskQuote(level1Quote.Quote);
				}

				if (level1Quote.LastPrint != null)
				{
					UpdateLastPrint(level1Quote.LastPrint);
				}

				if (level1Quote.ImbalanceUpdate != null)
				{
					UpdateImbalanceUpdate(level1Quote.ImbalanceUpdate);
				}

				// Both sign indicators are computed getters, so their notifications are raised
				// here unconditionally, after every value is in place.
				RaisePropertyChanged(() => NetChangeValue);
				RaisePropertyChanged(() => PctChangeValue);
			}
			catch (ObjectDisposedException)
			{
				//This thing gets disposed fairly quickly when the grid is switched out, so just try to ignore that.
				//Note: should only be in the WPF terminal.
			}
		}

		public void UpdateLastPrint(MarketPrint marketPrint)
		{
			try
			{
				// Trade price, size and volume come straight from the print; setting the volume
				// also recomputes the imbalance percentage.
				SharesTradePrice = marketPrint.Price;
				SharesTradeSize = marketPrint.Size;
				SharesVolume = marketPrint.Volume;
				TradeTime = marketPrint.Time;
				TradeExchangeId = ExchangeMapper.Format(marketPrint.Exchange);

				// Both flags are decided before SharesHigh and SharesLow are overwritten. A stored
				// value of zero or less counts as no earlier high or low, so the first print after
				// a reset flags nothing. Example: a stored high of 50.2 and a print high of 50.4
				// set IsHighChanged to true.
				IsHighChanged = SharesHigh > 0 && marketPrint.High > SharesHigh;
				IsLowChanged = SharesLow > 0 && marketPrint.Low < SharesLow;
				SharesHigh = marketPrint.High;
				SharesLow = marketPrint.Low;

				SharesOpen = marketPrint.Open;
				SharesClose = marketPrint.Close;

				// Sign of the net change before this print, used below to raise NetChangeValue
				// only when the sign crosses zero.
				var prevNetPositive = NetSharesChange > 0;

				// Computed from the print price and the stored previous close; for example, 51.25
				// - 50.00 = 1.25, and the setter then makes PctChange 1.25 * 100 / 50 = 2.50.
				NetSharesChange = marketPrint.Price - PreviousSharesClose;
				ChangeSharesPriceFromOpen = marketPrint.NetChangeFromOpen;

				// Taken from the print as supplied; this class does not compute it.
				PctChgFromOpen = marketPrint.PctChangeFromOpen;

				// Only a crossing between positive and not positive raises the notification. A
				// move from negative to zero raises nothing, because both count as not positive.
				if (prevNetPositive != NetSharesChange > 0)
				{
					RaisePropertyChanged(() => NetChangeValue);
				}
			}
			catch (ObjectDisposedException)
			{
				//This thing gets disposed fairly quickly when the grid is switched out, so just try to ignore that.
				//Note: should only be in the WPF terminal.
			}
		}

		public void UpdateBidAskQuote(BidAskQuote bidAskQuote)
		{
			try
			{
				// Old prices are captured before the setters overwrite them, so the change
				// indicators compare against the previous quote.
				var previousBid = SharesBidPrice;
				var previousAsk = SharesAskPrice;

				SharesBidPrice = bidAskQuote.Bid.Price;
				SharesAskPrice = bidAskQuote.Ask.Price;

				SharesBidSize = bidAskQuote.Bid.Size;
				SharesAskSize = bidAskQuote.Ask.Size;

				// Times are rebuilt from their tick counts, which gives DateTime values with Kind
				// Unspecified.
				BidTime = new DateTime(bidAskQuote.Bid.Time.Ticks);
				AskTime = new DateTime(bidAskQuote.Ask.Time.Ticks);

				// Example: a bid of 10.00 followed by 10.01 gives PositiveChange and sets
				// BidCategory to Increasing. A repeated 10.01 gives ZeroChange and leaves the
				// category at its last direction.
				BidChangeValue = ToValueChange(SharesBidPrice, previousBid);
				AskChangeValue = ToValueChange(SharesAskPrice, previousAsk);
				if (BidChangeValue == ChangeValue.PositiveChange)
				{
					BidCategory = IncreaseDecreaseCategory.Increasing;
				}
				else if (BidChangeValue == ChangeValue.NegativeChange)
				{
					BidCategory = IncreaseDecreaseCategory.Decreasing;
				}

				if (AskChangeValue == ChangeValue.PositiveChange)
				{
					AskCategory = IncreaseDecreaseCategory.Increasing;
				}
				else if (AskChangeValue == ChangeValue.NegativeChange)
				{
					AskCategory = IncreaseDecreaseCategory.Decreasing;
				}
			}
			catch (ObjectDisposedException)
			{
				//This thing gets disposed fairly quickly when the grid is switched out, so just try to ignore that.
				//Note: should only be in the WPF terminal.
			}
		}

		public void UpdateImbalanceUpdate(NYSEImbalanceUpdate update)
		{
			try
			{
				// Setting the imbalance volume recomputes the imbalance percentage against the
				// current SharesVolume.
				SharesImbalanceVolume = update.RegulatoryVolume;
				SharesInitialImbalanceVolume = update.InitVol;
				// Both indicators give the sign relative to zero, not the change since the
				// previous update; the int 0 is widened to long for the comparison.
				ImbalanceVolumeChangeValue = ToValueChange(SharesImbalanceVolume, 0);
				InitialImbalanceChangeValue = ToValueChange(SharesInitialImbalanceVolume, 0);
				ImbalanceTime = new DateTime(update.Time.Ticks);

				SharesPairedVolume = update.PairedVolume;
			}
			catch (ObjectDisposedException)
			{
				//This thing gets disposed fairly quickly when the grid is switched out, so just try to ignore that.
				//Note: should only be in the WPF terminal.
			}
		}

        #endregion Methods

        #region Utils

        /// <summary>
        /// Expresses the imbalance as a percentage of traded volume, rounded to two decimals. An
        /// imbalance of -5000 with volume 20000 gives 25.00, since the absolute value is used. Zero
        /// volume gives 0 instead of dividing by zero.
        /// </summary>
        private void UpdateImbalanceVolumePercent()
        {
            if (SharesVolume == 0)
            {
                ImbalanceVolumePercent = 0m;
                return;
            }

            // Multiplying by 100m moves the arithmetic into decimal, so the division keeps its
            // fraction; 1 of 3 gives 33.33. Math.Round on a decimal rounds an exact midpoint to
            // the even digit.
            var percent = Math.Abs(SharesImbalanceVolume) * 100m / SharesVolume;
            ImbalanceVolumePercent = Math.Round(percent, 2);
        }

        /// <summary>
        /// Recomputes PctChange as NetSharesChange relative to PreviousSharesClose, rounded to two
        /// decimals, and raises PctChangeValue when the sign crosses zero.
        /// </summary>
        private void UpdatePriceChangePercent()
        {
            var prevNetPositive = PctChange > 0;
            // Check PrevClose
            if (PreviousSharesClose.Equals(0))
            {
                // A zero previous close would divide by zero, so the percentage is forced to 0.
                PctChange = 0m;
            }
            else
            {
                // Example: a net change of -2 over a previous close of 40 gives -5, stored as
                // -5.00; the double result is converted to decimal before rounding.
                var percent = (NetSharesChange * 100) / PreviousSharesClose;
                PctChange = Math.Round(Convert.ToDecimal(percent), 2);
            }

            // As in UpdateLastPrint, only a crossing between positive and not positive raises the
            // notification.
            if (prevNetPositive != PctChange > 0)
            {
                RaisePropertyChanged(() => PctChangeValue);
            }
        }

        #endregion Utils

        #region formatter

        /// <summary>
        /// Called when the formatter requests a size redraw; re-raises every formatted size and
        /// volume so bound views read them again, while the raw values stay unchanged.
        /// </summary>
        private void OnFormatterRedrawSizesAndVolumesRequired(object sender, EventArgs args)
        {
            RaisePropertyChanged(formattableBidSizeProperty);
            RaisePropertyChanged(formattableAskSizeProperty);
            RaisePropertyChanged(formattableTradeSizeProperty);
            RaisePropertyChanged(formattableVolumeProperty);
            RaisePropertyChanged(formattableAverageVolumeProperty);
            RaisePropertyChanged(formattableImbalanceVolumeProperty);
            RaisePropertyChanged(formattableInitialImbalanceVolumeProperty);
            RaisePropertyChanged(formattablePairedVolumeProperty);
        }

        /// <summary>
        /// Same for every formatted price, including previous close, net change and change from
        /// open.
        /// </summary>
        private void OnFormatterRedrawPricesRequired(object sender, EventArgs args)
        {
            RaisePropertyChanged(formattableBidProperty);
            RaisePropertyChanged(formattableAskProperty);
            RaisePropertyChanged(formattableTradeProperty);
            RaisePropertyChanged(formattableHighProperty);
            RaisePropertyChanged(formattableLowProperty);
            RaisePropertyChanged(formattableOpenProperty);
            RaisePropertyChanged(formattableCloseProperty);
            RaisePropertyChanged(formattablePreviousCloseProperty);
            RaisePropertyChanged(formattableNetChangeProperty);
            RaisePropertyChanged(formattableChangeFromOpenProperty);
        }

        #endregion
    }
}
