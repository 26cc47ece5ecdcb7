/*
 * View model behind a WPF ticker input. It mirrors the ticker manager's instruments as one sorted
 * collection that also holds a header item for each market with instruments, and it builds at most
 * 50 filtered autocomplete matches. List updates and filter changes go through _uiResolver, which
 * ContextResolutionUtil sets up with the UI dispatcher. ValidateTicker sets a base error level and
 * OverrideErrors sets an overriding one; the pair decides HasErrors, HasWarnings, ErrorMessage and
 * the edit box's right padding. Dispose detaches from the ticker manager and releases the resolver
 * handle.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Castle.Core;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Enums;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Framework.Tickers;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Utils.Extensions;
using Jalvivex.Common.Utils.Hacks;
using Jalvivex.Config.Enums;
using Strings = Jalvivex.ClientTerminal.Framework.Strings;

namespace Jalvivex.ClientTerminal.Part.TickerPanel
{
	[Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public abstract class TickerPanelWpfViewModel : AutoNotifyBaseClass, ITickerPanelWpfViewModelUI, ITickerPanelWpfViewModelBg
	{
		/// <summary>
		/// Limit on ticker rows in MatchedTickers. One extra result is requested so that going over
		/// the limit can be detected and reported through HasMoreMatchedTickers.
		/// </summary>
		private const int FilterResultsCount = 50;
		
		
		readonly IDisposable _contextResolverHandle;
		readonly ITickerPanelWpfViewModelUI _uiResolver;
		readonly ITickerPanelWpfViewModelBg _backgroundResolver;

		readonly ITickerManager _tickerManager;

		string _currentTicker;
		string _filterString;
		/// <summary>
		/// Result of the last filter, returned again when ApplyFilter gets the same string.
		/// </summary>
		bool _lastFilterResult;

		TickerValidationResult _baseErrorLevel;
		ErrorLevel _overridenErrorLevel;

		double _controlHeight;
		Thickness _basePadding;

		/// <summary>
		/// Ticker that was current at the last OverrideErrors call. ValidateTicker clears the
		/// override only for a different ticker, so revalidating the same ticker keeps it.
		/// </summary>
		string _lastTickerOverriden;

		/// <summary>
		/// One entry per MajorMarkets value, filled in the constructor. ItemCount is the number of
		/// that market's instruments in _tickers and decides whether its header item is listed.
		/// </summary>
		readonly Dictionary<MajorMarkets, MarketInfo> _markets = new Dictionary<MajorMarkets, MarketInfo>();
		ObservableCollection<ITickerItemViewModel> _tickers;
		readonly ObservableCollection<ITickerItemViewModel> _matchedTickers = CapacityHelper.CreateObservableCollectionHack<ITickerItemViewModel>(FilterResultsCount);
		
		public TickerPanelWpfViewModel(IDispatcherProvider uiDispatcher, ITickerManager tickerManager)
		{
			_tickerManager = tickerManager;

			_tickers = new ObservableCollection<ITickerItemViewModel>();

			_contextResolverHandle = ContextResolutionUtil.SetupContextResolution(uiDispatcher, this, out _uiResolver, out _backgroundResolver);

			ErrorIcon = Imaging.CreateBitmapSourceFromHIcon(
				SystemIcons.Error.Handle,
				Int32Rect.Empty,
				BitmapSizeOptions.FromEmptyOptions());

			WarningIcon = Imaging.CreateBitmapSourceFromHIcon(
				SystemIcons.Warning.Handle,
				Int32Rect.Empty,
				BitmapSizeOptions.FromEmptyOptions());

			foreach (MajorMarkets enumVal in Enum.GetValues(typeof(MajorMarkets)))
				_markets.Add(enumVal, new MarketInfo(new MarketItemViewModel(enumVal)));

			tickerManager.TickerListUpdated += OnTickerManagerTickerListUpdated;
		}

		/// <summary>
		/// The class is abstract, so instances come from the context-checking proxy creator rather
		/// than from new.
		/// </summary>
		public static TickerPanelWpfViewModel Create(IDispatcherProvider uiDispatcher)
		{
			return ContextCheckingProxyCreatorWithDependencyResolution.Instance.Create<TickerPanelWpfViewModel, ITickerPanelWpfViewModelUI, ITickerPanelWpfViewModelBg>(uiDispatcher);
		}

		public void Dispose()
		{
			_tickerManager.TickerListUpdated -= OnTickerManagerTickerListUpdated;

			_contextResolverHandle.Dispose();
		}

		
		

		/// <summary>
		/// Adding or removing instruments can change whether the current ticker is found, so it is
		/// revalidated after the list update.
		/// </summary>
		void OnTickerManagerTickerListUpdated(object sender, TickerListUpdatedEventArgs e)
		{
			_uiResolver.UpdateTickerList(e.Added, e.Removed);

			ValidateTicker(_currentTicker);
		}
		

		public string Ticker
		{
			get{ return _currentTicker; }
			set
			{
				_currentTicker = value;

				SelectTicker(_currentTicker);
			}
		}

		public virtual ImageSource ErrorIcon { get; private set; }

		public virtual ImageSource WarningIcon { get; private set; }

		public ObservableCollection<ITickerItemViewModel> Tickers
		{
			get{ return _tickers; }
		}

		public ObservableCollection<ITickerItemViewModel> MatchedTickers
		{
			get{ return _matchedTickers; }
		}

		public virtual bool HasMoreMatchedTickers { get; set; }

		public virtual string EditText { get; set; }

		public virtual ITickerItemViewModel SelectedTicker { get; set; }

		public virtual ITickerItemViewModel SelectedAutoCompleteItem { get; set; }

		public virtual string SuggestedText { get; set; }
		public virtual ITickerItemViewModel SuggestedTicker { get; set; }

		public virtual ITickerItemViewModel SingleFilteredItem { get; set; }


		/// <summary>
		/// With any warning or error, the right padding grows to leave room for the icon: height 24
		/// and padding (4,2,4,2) give a right padding of 24-2-2+4 = 24. Override None with base
		/// Valid restores the base padding. Any other pairing throws, for example an override level
		/// other than None, Warning or Error while the base is Valid.
		/// </summary>
		void UpdateControlPadding()
		{
			if ( (_overridenErrorLevel == ErrorLevel.Warning || _overridenErrorLevel == ErrorLevel.Error ||
					_baseErrorLevel == TickerValidationResult.NoSuchTicker || _baseErrorLevel == TickerValidationResult.UnknownMarket) )
			{
				EditPadding = new Thickness(
					_basePadding.Left,
					_basePadding.Top,
					_controlHeight - _basePadding.Top - _basePadding.Bottom + _basePadding.Right,
					_basePadding.Bottom);
			}
			else if (_overridenErrorLevel == ErrorLevel.None && _baseErrorLevel == TickerValidationResult.Valid)
				EditPadding = _basePadding;
			else throw new InvalidOperationException(string.Format("Error levels are not valid. Base: {0}. Overrided: {1}", _baseErrorLevel, _overridenErrorLevel));
		}

		public virtual TickerValidationResult BaseErrorLevel
		{
			get{ return _baseErrorLevel; }
			set
			{
				_baseErrorLevel = value;

				OnErrorLevelUpdated();
			}
		}
		
		public virtual ErrorLevel OverridenErrorLevel
		{
			get{ return _overridenErrorLevel; }
			set
			{
				_overridenErrorLevel = value;

				OnErrorLevelUpdated();
			}
		}

		/// <summary>
		/// HasErrors, HasWarnings and ErrorMessage are computed from both levels, so their change
		/// notices are raised here by hand.
		/// </summary>
		void OnErrorLevelUpdated()
		{
			UpdateControlPadding();

			RaisePropertyChanged(() => HasErrors);
			RaisePropertyChanged(() => HasWarnings);
			RaisePropertyChanged(() => ErrorMessage);
		}


		/// <summary>
		/// An override takes precedence, and base UnknownMarket counts only when there is no
		/// override. With override Warning and base UnknownMarket, HasErrors is false and
		/// HasWarnings is true.
		/// </summary>
		public virtual bool HasErrors
		{
			get
			{
				return OverridenErrorLevel == ErrorLevel.Error || 
					(OverridenErrorLevel == ErrorLevel.None && BaseErrorLevel == TickerValidationResult.UnknownMarket);
			}
		}

		public virtual bool HasWarnings
		{
			get
			{
				return OverridenErrorLevel == ErrorLevel.Warning || 
					(OverridenErrorLevel == ErrorLevel.None && BaseErrorLevel == TickerValidationResult.NoSuchTicker);
			}
		}

		public virtual string BaseErrorMessage { get; set; }

		public virtual string OverridenErrorMessage { get; set; }

		/// <summary>
		/// Setting this property throws NotSupportedException.
		/// </summary>
		public virtual string ErrorMessage
		{
			get
			{
				return (_overridenErrorLevel != ErrorLevel.None) ? OverridenErrorMessage : BaseErrorMessage;
			}
			set { throw new NotSupportedException(); }
		}


		public virtual bool IsDropDownOpen { get; set; }

		public virtual bool IsAutoCompleteOpen { get; set; }

		public virtual double ControlHeight
		{
			get{ return _controlHeight; }
			set
			{
				_controlHeight = value;

				UpdateControlPadding();
			}
		}

		public virtual Thickness EditPadding { get; set; }

		public virtual Thickness BasePadding
		{
			set
			{
				_basePadding = value;

				UpdateControlPadding();
			}
		}

		/// <summary>
		/// _filterString starts as null, so a first call with null returns false without filtering.
		/// </summary>
		public bool ApplyFilter(string filter)
		{
			if (_filterString == filter)
				return _lastFilterResult;

			_filterString = filter;
			_lastFilterResult = _uiResolver.UpdateFilterString(_filterString);
			return _lastFilterResult;
		}

		/// <summary>
		/// An empty filter clears the matches, picks the first listed item and returns whether any
		/// tickers exist. Otherwise a market header is added before the first matched ticker of
		/// each market. SingleFilteredItem is the first ticker, never a header, and the method
		/// returns true even when nothing matched.
		/// </summary>
		bool ITickerPanelWpfViewModelUI.UpdateFilterString(string filterString)
		{
			_matchedTickers.Clear();

			if (string.IsNullOrEmpty(filterString))
			{
				SingleFilteredItem = _tickers.FirstOrDefault();
				HasMoreMatchedTickers = false;
				return _tickers.Count > 0;
			}

			SingleFilteredItem = null;

			var markets = new HashSet<MajorMarkets>();

			var ticker = _tickerManager.GetTickerList(filterString, FilterResultsCount + 1)
				.Select((i) => new TickerItemViewModel(i))
				.OrderBy((vm) => vm);

			int count = 0;
			bool moreResults = false;
			foreach (var i in ticker)
			{
				// With 51 results, the first 50 are added and the 51st only sets moreResults.
				if (++count > FilterResultsCount)
				{
					moreResults = true;
					break;
				}

				if (markets.Add(i.Market))
				{
					MarketInfo mi;
					if (!_markets.TryGetValue(i.Market, out mi))
						throw new InvalidOperationException("Unknown market enum value " + i.Market);

					_matchedTickers.Add(mi.ViewModel);
				}
				
				_matchedTickers.Add(i);

				if (SingleFilteredItem == null)
					SingleFilteredItem = i;
			}

			HasMoreMatchedTickers = moreResults;

			return true;
		}

		/// <summary>
		/// An unknown ticker leaves SelectedTicker and SelectedAutoCompleteItem as they were.
		/// EditText takes the inner symbol, or empty text when there is none.
		/// </summary>
		void SelectTicker(string ticker)
		{
			var instrument = _tickerManager.FindTicker(ticker);

			if (instrument != null)
				SelectedTicker = SelectedAutoCompleteItem = new TickerItemViewModel(instrument);

			string editText;
			if (!string.IsNullOrEmpty(ticker) && SymbolUtils.TryGetInnerSymbol(ticker, out editText))
				EditText = editText;
			else EditText = string.Empty;
		}

		/// <summary>
		/// Removals, additions and header updates are applied to the collection from
		/// CapacityHelper, which then replaces _tickers with a single Tickers change notice.
		/// </summary>
		void ITickerPanelWpfViewModelUI.UpdateTickerList(ICollection<FinancialInstrument> added, ICollection<FinancialInstrument> removed)
		{
			Logger.Debug("UpdateTickerList current={0}, add={1}, remove={2}", _tickers.Count, added.Count, removed.Count);

			var tickers = CapacityHelper.CreateObservableCollectionHack(_tickers, CapacityHelper.GetRoundedCapacity(_tickers.Count, CapacityHelper.GuaranteedTickerCount, CapacityHelper.Delta1000));

			foreach (var m in removed)
			{
				var i = new TickerItemViewModel(m);
				tickers.RemoveAt(tickers.BinarySearch(i, ViewModelComparer));

				MarketInfo mi;
				if (!_markets.TryGetValue(i.Market, out mi))
					throw new InvalidOperationException("Unknown market enum value " + i.Market);

				mi.ItemCount--;
			}

			foreach (var i in added.Select((i) => new TickerItemViewModel(i)))
			{
				var idx = tickers.BinarySearch(i, ViewModelComparer);
				// Duplicates are logged and skipped, and market counts stay unchanged.
				if (idx >= 0)
				{
					Logger.Warn("There is already a ticker {0} {1}", idx, tickers[idx].Ticker);
					continue;
				}

				// A negative search result is the complement of the insertion point, so the list
				// stays sorted: -4 inserts at index 3.
				tickers.Insert(~idx, i);

				MarketInfo mi;
				if (!_markets.TryGetValue(i.Market, out mi))
					throw new InvalidOperationException("Non-standard market enum value " + i.Market);

				mi.ItemCount++;
			}

			// A count of 0 removes the market's header if it is present, and a positive count
			// inserts it if it is absent.
			foreach (var mi in _markets.Values)
			{
				if (mi.ItemCount == 0)
				{
					var idx = tickers.BinarySearch(mi.ViewModel, ViewModelComparer);
					if (idx >= 0)
						tickers.RemoveAt(idx);
				}
				else if (mi.ItemCount > 0)
				{
					var idx = tickers.BinarySearch(mi.ViewModel, ViewModelComparer);
					if (idx < 0)
						tickers.Insert(~idx, mi.ViewModel);
				}
			}

			_tickers = tickers;

			RaisePropertyChanged(() => Tickers);
		}





		static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
		
		/// <summary>
		/// Ticker and header items share this one ordering, which every sort and BinarySearch
		/// relies on.
		/// </summary>
		static readonly IComparer<ITickerItemViewModel> ViewModelComparer = Comparer<ITickerItemViewModel>.Default;

		class MarketInfo
		{
			public readonly MarketItemViewModel ViewModel;
			public int ItemCount;

			public MarketInfo(MarketItemViewModel marketViewModel)
			{
				ViewModel = marketViewModel;
			}
		}




		/// <summary>
		/// Each path sets the base error through ShowErrors: empty text is valid, then unknown
		/// market, then absence from the manager's list, and otherwise valid.
		/// </summary>
		public TickerValidationResult ValidateTicker(string newTicker)
		{
			if (_lastTickerOverriden != newTicker)
				OverrideErrors(null, ErrorLevel.None);

			if (string.IsNullOrEmpty(newTicker))
			{
				ShowErrors("", TickerValidationResult.Valid);
				return TickerValidationResult.Valid;
			}

			if (SymbolUtils.GetMarket(newTicker) == MajorMarkets.Unknown)
			{
				ShowErrors(Strings.T("The symbol for the unknown market"), TickerValidationResult.UnknownMarket);
				return TickerValidationResult.UnknownMarket;
			}

			if (_tickerManager.FindTicker(newTicker) == null)
			{
				ShowErrors(Strings.T("The symbol is not present in AllSymbols list"), TickerValidationResult.NoSuchTicker);
				return TickerValidationResult.NoSuchTicker;
			}

			ShowErrors("", TickerValidationResult.Valid);
			return TickerValidationResult.Valid;
		}

		public void ShowErrors(string message, TickerValidationResult errorLevel)
		{
			// Blank messages are stored as null, so ErrorMessage shows nothing rather than
			// whitespace.
			BaseErrorMessage = string.IsNullOrWhiteSpace(message) ? null : message;
			BaseErrorLevel = errorLevel;
		}

		public void OverrideErrors(LocalizedString message, ErrorLevel errorLevel)
		{
			_lastTickerOverriden = _currentTicker;

			// An empty localized message becomes null.
			OverridenErrorMessage = LocalizedString.IsNullOrEmpty(message) ? null : Strings.ToLocalized(message);
			OverridenErrorLevel = errorLevel;
		}
	}
}
