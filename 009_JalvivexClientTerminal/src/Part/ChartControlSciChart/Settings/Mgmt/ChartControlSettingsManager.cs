/*
 * Keeps a chart's panel and series settings in line with a chart-wide settings object, and routes
 * commands such as changing ticker, interval or bar style to every matching series. Once Presenter
 * and then Settings are set, collection helpers report added and removed panels and series. From
 * those reports the manager keeps type-specific series sets, plus reference counts of the tickers
 * and intervals in use. Changes flow in both directions: chart-level settings events are pushed
 * down to the tracked series, and a main bars series' style change is written back to the
 * settings. Write-backs happen only when a value differs, which stops these two paths from echoing
 * each other forever.
 */
namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings.Mgmt
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;

	using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
	using Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Ohlcv;
	using Jalvivex.ClientTerminal.Framework.AutoNotify;
	using Jalvivex.ClientTerminal.Framework.Settings.Library;
	using Jalvivex.ClientTerminal.Framework.Settings.Utils;
	using Jalvivex.ClientTerminal.Framework.Threading;
	using Jalvivex.Common.Threading.Dispatcher;
	using Jalvivex.Common.Time;
	using Jalvivex.Common.TradeSchedule;
	using Jalvivex.Common.Transport.Tcp.Messages.Data;
	using Jalvivex.Common.Utils;

	using NLog;

	using Property = Jalvivex.Common.Utils.Property;

	/// <summary>Centralized interface to access the rendering settings.</summary>
	public class ChartControlSettingsManager : AutoNotifyBaseClass, IDisposable, IChartControlSettingsManager
	{
		/// <summary>
		/// Used only by the AddIndicator setter, to raise its change notification later on the
		/// dispatcher.
		/// </summary>
		private readonly IDispatcherProvider uiDispatcher;

		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Reports panels added to or removed from Settings.Panels to PanelAdded and PanelRemoved;
		/// it is replaced each time Settings is assigned.
		/// </summary>
		private CollectionPropertySubscriptionHelper<PanelSettings> panelSubscriptionHelper;
		private IChartControlPresenter presenter;
		private IChartSettingsFrontend settings;
		/// <summary>
		/// The distinct tickers of all tracked ticker series; tickerOccurrences decides when a
		/// ticker enters or leaves this set.
		/// </summary>
		private readonly HashSet<string> tickers = new HashSet<string>();
		/// <summary>
		/// The distinct intervals of all tracked aggregated series; Interval returns its single
		/// element when exactly one interval is in use.
		/// </summary>
		private readonly HashSet<ChartIntervals> intervals = new HashSet<ChartIntervals>();
		/// <summary>
		/// Every tracked series that implements ITickerSeriesSettings; SetTicker and
		/// AddIndicatorItem search this set.
		/// </summary>
		private readonly HashSet<ITickerSeriesSettings> tickerSeriesSet = new HashSet<ITickerSeriesSettings>();
		/// <summary>
		/// The subset of ticker series that also carry an Interval; interval, date range and
		/// market-phase changes go only to these.
		/// </summary>
		private readonly HashSet<IAggregatedMarketDataSeriesSettings> intervalSeriesSet = new HashSet<IAggregatedMarketDataSeriesSettings>();
		/// <summary>
		/// The subset of aggregated series that are bars series, main or not; lot price and
		/// execution marker flags go to all of them.
		/// </summary>
		private readonly HashSet<Series.Bars.IBarsSeriesSettings> allBarsSeries = new HashSet<Series.Bars.IBarsSeriesSettings>();
		/// <summary>
		/// Maps each known panel to the helper watching its Series collection, so that the helper
		/// can be disposed when the panel goes away.
		/// </summary>
		private readonly Dictionary<PanelSettings, CollectionPropertySubscriptionHelper<ISeriesSettings>> panelCache = new Dictionary<PanelSettings, CollectionPropertySubscriptionHelper<ISeriesSettings>>();
		/// <summary>
		/// Reference count per ticker. Example: two series on the same ticker give a count of 2,
		/// and the ticker leaves tickers only when both are gone.
		/// </summary>
		private readonly Dictionary<string, int> tickerOccurrences = new Dictionary<string, int>();
		/// <summary>
		/// The ticker each series had when last seen. This is needed because a Ticker change event
		/// arrives after the old value is overwritten, yet the old value must be decremented.
		/// </summary>
		private readonly Dictionary<ITickerSeriesSettings, string> lastTickers = new Dictionary<ITickerSeriesSettings, string>();
		/// <summary>
		/// Reference count per interval, kept exactly like tickerOccurrences.
		/// </summary>
		private readonly Dictionary<ChartIntervals, int> intervalOccurrences = new Dictionary<ChartIntervals, int>();
		/// <summary>
		/// The interval each aggregated series had when last seen, so an Interval change can
		/// decrement the old value.
		/// </summary>
		private readonly Dictionary<IAggregatedMarketDataSeriesSettings, ChartIntervals> lastIntervals = new Dictionary<IAggregatedMarketDataSeriesSettings, ChartIntervals>();

		/// <summary>
		/// How far back data is loaded for each interval, used as now minus the span. Example:
		/// Min15 maps to 12 days, so a 15-minute series gets DataFrom set 12 days before now.
		/// </summary>
		private static readonly Dictionary<ChartIntervals, TimeSpan> defaultDataRanges = new Dictionary<ChartIntervals, TimeSpan>
		{
			{ ChartIntervals.Min1, TimeSpan.FromDays(7) },
			{ ChartIntervals.Min5, TimeSpan.FromDays(7) },
			{ ChartIntervals.Min15, TimeSpan.FromDays(12) },
			{ ChartIntervals.Min30, TimeSpan.FromDays(24) },
			{ ChartIntervals.Hour, TimeSpan.FromDays(48) },
			{ ChartIntervals.Day, TimeSpan.FromDays(1003) },
			{ ChartIntervals.Week, TimeSpan.FromDays(7.0 * 1007) },
			{ ChartIntervals.Month, TimeSpan.FromDays(10999) }
		};

		/// <summary>
		/// Protected, so instances come from Create rather than from new.
		/// </summary>
		protected ChartControlSettingsManager(IDispatcherProvider uiDispatcher)
		{
			this.uiDispatcher = uiDispatcher;
		}

		public static ChartControlSettingsManager Create(IDispatcherProvider uiDispatcher)
		{
			// Builds the instance through the auto-notify proxy creator instead of calling the
			// constructor directly.
			return AutoNotifyPropertyChangedProxyCreator.Instance.Create<ChartControlSettingsManager>(uiDispatcher);
		}

		/// <summary>Disposes this <see cref="ChartControlSettingsManager"/>.</summary>
		public void Dispose()
		{
			// Releases the settings, panel and series subscriptions; there is nothing else to
			// free.
			UnsubscribeFromSettings();
		}

		/// <summary>
		/// Write-only. Assigning it replaces the whole subscription graph and syncs interval, bar
		/// style and DataFrom from the new object.
		/// </summary>
		public virtual IChartSettingsFrontend Settings
		{
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException(nameof(value));
				}
				// UpdateDateFromFromSettings reads presenter.TimeService, so the presenter has to
				// exist before any settings can be applied.
				if (presenter == null)
				{
					throw new InvalidOperationException(GetType().Name + " can't handle settings without the presenter, you should supply it first.");
				}
				// settings.PropertyChanged, the panel helper and the per-panel series helpers
				// in panelCache are released, and their series are no longer tracked.
				UnsubscribeFromSettings();
				settings = value;
				panelSubscriptionHelper = new CollectionPropertySubscriptionHelper<PanelSettings>(
					value,
					Property.NameOf(() => value.Panels),
					PanelAdded,
					PanelRemoved);
				// The initial sync pushes the default interval, then the bar style, then a fresh
				// DataFrom onto the tracked series. DataFrom comes last so that it wins over the
				// DataFrom that SetInterval sets on series whose interval changed.
				UpdateIntervalFromSetting(value);
				UpdateBarsStyleFromSettings(value);
				UpdateDateFromFromSettings(value);
				// Subscribing only after the initial sync keeps change events raised during that
				// sync from re-entering OnSettingsPropertyChanged.
				value.PropertyChanged += OnSettingsPropertyChanged;
				// Panel count may have changed along with the settings object, so the availability
				// of indicators is re-announced.
				RaisePropertyChanged(() => CanAddIndicator);
			}
		}

		/// <summary>
		/// Write-only and set once; a second assignment throws NotSupportedException, even with the
		/// same value.
		/// </summary>
		public virtual IChartControlPresenter Presenter
		{
			set
			{
				if (presenter != null)
				{
					throw new NotSupportedException("You can set the presenter of this control only once.");
				}
				presenter = value;
			}
		}

		private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Property names not listed here are ignored. DefaultInterval, DefaultBarsStyle and
			// HidePrePostMarket go through the Update methods so that this manager's own
			// properties are also re-announced.
			switch (e.PropertyName)
			{
				case nameof(IChartSettings.DefaultInterval):
					UpdateIntervalFromSetting(settings);
					break;
				case nameof(IChartSettings.DefaultBarsStyle):
					UpdateBarsStyleFromSettings(settings);
					break;
				case nameof(IChartSettings.HidePrePostMarket):
					UpdateHidePrePostMarketFromSettings(settings);
					break;
				case nameof(IChartSettings.RenderHQ):
					SetRenderingType(settings.RenderHQ);
					break;
				case nameof(IChartSettings.ShowLotPrice):
					SetShowLotPrice(settings.ShowLotPrice);
					break;
				case nameof(IChartSettings.ShowSizeInLots):
					SetShowSizeInLots(settings.ShowSizeInLots);
					break;
				case nameof(IChartSettings.ShowFractionalLots):
					SetFractionalLots(settings.ShowFractionalLots);
					break;
				case nameof(IChartSettings.ShowExecutionMarkers):
					SetShowExecutionMarkers(settings.ShowExecutionMarkers);
					break;
			}
		}

		private void UnsubscribeFromSettings()
		{
			// This does nothing before the first Settings assignment. The series of each cached
			// panel are removed one by one, so the counts and sets are emptied as well.
			if (settings != null)
			{
				settings.PropertyChanged -= OnSettingsPropertyChanged;
				panelSubscriptionHelper.Dispose();
				panelSubscriptionHelper = null;
				foreach (var entry in panelCache)
				{
					entry.Value.Dispose();
					foreach (ISeriesSettings series in entry.Key.Series)
					{
						// The index argument is not used by SeriesRemoved, so 0 is passed.
						SeriesRemoved(series, 0);
					}
				}
				panelCache.Clear();
			}
		}

		private void SetRenderingType(RenderQuality renderHq)
		{
			// Existing panels are updated here; PanelAdded copies the same value onto panels added
			// later.
			foreach (PanelSettings panelSettings in settings.Panels)
			{
				panelSettings.RenderHQ = renderHq;
			}
		}

		private void SetShowLotPrice(bool showLotPrice)
		{
			// This covers every bars series, not only the main one, unlike SetBarsStyle.
			foreach (Series.Bars.IBarsSeriesSettings bars in allBarsSeries)
			{
				bars.ShowLotPrice = showLotPrice;
			}
		}

		private void SetShowExecutionMarkers(bool showExecutionMarkers)
		{
			foreach (Series.Bars.IBarsSeriesSettings bars in allBarsSeries)
			{
				bars.ShowExecutionMarkers = showExecutionMarkers;
			}
		}

		private void SetShowSizeInLots(bool showSizeInLots)
		{
			ForeachVolumeSeries(v =>
			{
				v.ShowSizeInLots = showSizeInLots;
			});
		}

		private void SetFractionalLots(bool showFractionalLots)
		{
			ForeachVolumeSeries(v =>
			{
				v.ShowFractionalLots = showFractionalLots;
			});
		}

		private void ForeachVolumeSeries(Action<Series.Volumes.IVolumesSeriesSettings> action)
		{
			// Volume series are found by type among the aggregated series, so a volume series is
			// reached only if it implements IAggregatedMarketDataSeriesSettings.
			foreach (Series.Volumes.IVolumesSeriesSettings volume in intervalSeriesSet.OfType<Series.Volumes.IVolumesSeriesSettings>())
			{
				action(volume);
			}
		}

		private void UpdateIntervalFromSetting(IChartSettingsFrontend settings)
		{
			// The Interval getter may be derived from the series rather than from settings, so a
			// mismatch here makes SetInterval retarget the series. The event that follows is
			// raised even when nothing changed, so bindings always refresh.
			if (Interval != settings.DefaultInterval)
			{
				Interval = settings.DefaultInterval;
			}
			RaisePropertyChanged(() => Interval);
		}

		private void UpdateBarsStyleFromSettings(IChartSettingsFrontend settings)
		{
			// Like the interval sync, the setter runs only when the derived style differs, and the
			// notification is raised regardless.
			if (BarsStyle != settings.DefaultBarsStyle)
			{
				BarsStyle = settings.DefaultBarsStyle;
			}
			RaisePropertyChanged(
				Property.NameOf(() => BarsStyle));
		}

		private void UpdateDateFromFromSettings(IChartSettingsFrontend settings)
		{
			// Example: with DefaultInterval Day, every aggregated series gets DataFrom = local now
			// minus 1003 days.
			var now = presenter.TimeService.GetTimeInLocalTimeZone();
			var dateFrom = now - GetDataRangeByInterval(settings.DefaultInterval);
			SetDateFrom(dateFrom);
		}

		private void UpdateHidePrePostMarketFromSettings(IChartSettingsFrontend settings)
		{
			SetHidePrePostMarket(settings.HidePrePostMarket);
			RaisePropertyChanged(
				Property.NameOf(() => HidePrePostMarket));
		}

		/// <summary>
		/// New panels inherit the current render quality. A series helper is attached so that the
		/// panel's series reach SeriesAdded and SeriesRemoved.
		/// </summary>
		private void PanelAdded(PanelSettings item, int index)
		{
			item.RenderHQ = settings.RenderHQ;

			var seriesHelper = new CollectionPropertySubscriptionHelper<ISeriesSettings>(
				item,
				Property.NameOf(() => item.Series),
				SeriesAdded,
				SeriesRemoved);
			RaisePropertyChanged(() => CanAddIndicator);
			// Dictionary.Add throws if the same panel instance is added twice.
			panelCache.Add(item, seriesHelper);
		}

		private void PanelRemoved(PanelSettings item, int oldindex)
		{
			CollectionPropertySubscriptionHelper<ISeriesSettings> seriesHelper;
			// A panel unknown to panelCache means the cache and the collection have drifted apart,
			// so this throws instead of ignoring it.
			if (!panelCache.TryGetValue(item, out seriesHelper))
			{
				throw new InvalidOperationException("Removing the panel settings item that wasn't cached earlier.");
			}
			RaisePropertyChanged(() => CanAddIndicator);
			panelCache.Remove(item);
			seriesHelper.Dispose();
		}

		/// <summary>
		/// Reads settings.Panels directly, so it is meaningful only after Settings has been
		/// assigned.
		/// </summary>
		public bool CanAddIndicator => settings.Panels.Count > 0;

		/// <summary>
		/// Registers a series in up to three nested levels: ticker series, then aggregated, then
		/// bars. Each level returns early when the type test fails, so a series that is not a
		/// ticker series is neither counted nor subscribed.
		/// </summary>
		private void SeriesAdded(ISeriesSettings item, int index)
		{
			var settings = item as ITickerSeriesSettings;
			if (settings == null)
			{
				return;
			}
			tickerSeriesSet.Add(settings);
			IncrementTickerCount(settings.Ticker);
			// Dictionary.Add throws if the same series instance is registered twice without being
			// removed in between.
			lastTickers.Add(settings, settings.Ticker);
			item.PropertyChanged += OnSeriesSettingsPropertyChanged;

			var aggregatedSettings = settings as IAggregatedMarketDataSeriesSettings;
			if (aggregatedSettings == null)
			{
				return;
			}
			intervalSeriesSet.Add(aggregatedSettings);
			IncrementIntervalCount(aggregatedSettings.Interval);
			lastIntervals.Add(aggregatedSettings, aggregatedSettings.Interval);

			var barSettings = aggregatedSettings as Series.Bars.IBarsSeriesSettings;
			if (barSettings == null)
			{
				return;
			}
			allBarsSeries.Add(barSettings);
		}

		/// <summary>
		/// Undoes SeriesAdded level by level. Removing the handler comes first and is harmless for
		/// non-ticker series, which were never subscribed, because removing a handler that is not
		/// attached does nothing.
		/// </summary>
		private void SeriesRemoved(ISeriesSettings item, int oldindex)
		{
			item.PropertyChanged -= OnSeriesSettingsPropertyChanged;
			var settings = item as ITickerSeriesSettings;
			if (settings == null)
			{
				return;
			}
			tickerSeriesSet.Remove(settings);
			DecrementTickerCount(settings.Ticker);
			lastTickers.Remove(settings);

			var aggregatedSettings = settings as IAggregatedMarketDataSeriesSettings;
			if (aggregatedSettings == null)
			{
				return;
			}
			intervalSeriesSet.Remove(aggregatedSettings);
			DecrementIntervalCount(aggregatedSettings.Interval);
			lastIntervals.Remove(aggregatedSettings);

			var barSettings = aggregatedSettings as Series.Bars.IBarsSeriesSettings;
			if (barSettings == null)
			{
				return;
			}
			allBarsSeries.Remove(barSettings);
		}

		private void IncrementTickerCount(string ticker)
		{
			int result;
			// The first occurrence adds the ticker to tickers and raises Tickers; later
			// occurrences only raise the count.
			if (tickerOccurrences.TryGetValue(ticker, out result) == false)
			{
				tickerOccurrences.Add(ticker, 1);
				tickers.Add(ticker);
				RaisePropertyChanged(Property.NameOf(() => Tickers));
			}
			else
			{
				tickerOccurrences[ticker] = result + 1;
			}
		}

		private void IncrementIntervalCount(ChartIntervals interval)
		{
			int result;
			// Interval is raised because its getter depends on how many distinct intervals exist.
			// Example: adding Hour next to an existing Min5 makes the getter fall back to
			// settings.DefaultInterval.
			if (intervalOccurrences.TryGetValue(interval, out result) == false)
			{
				intervalOccurrences.Add(interval, 1);
				intervals.Add(interval);
				RaisePropertyChanged(Property.NameOf(() => Interval));
			}
			else
			{
				intervalOccurrences[interval] = result + 1;
			}
		}

		private void DecrementTickerCount(string ticker)
		{
			int result;
			// Decrementing a ticker that was never counted breaks the pairing with
			// IncrementTickerCount, so this throws.
			if (tickerOccurrences.TryGetValue(ticker, out result) == false)
			{
				throw new InvalidOperationException("Broken consistency: nothing to decrement when removing ticker series from settings.");
			}
			// At a count of 1 the entry is removed outright, so the dictionary never holds zero
			// counts.
			if (result == 1)
			{
				tickerOccurrences.Remove(ticker);
				tickers.Remove(ticker);
				RaisePropertyChanged(Property.NameOf(() => Tickers));
			}
			else
			{
				tickerOccurrences[ticker] = result - 1;
			}
		}

		private void DecrementIntervalCount(ChartIntervals interval)
		{
			int result;
			// Same rule as DecrementTickerCount: an interval that was never counted throws, and
			// the last occurrence removes the entry and re-announces Interval.
			if (intervalOccurrences.TryGetValue(interval, out result) == false)
			{
				throw new InvalidOperationException("Broken consistency: nothing to decrement when removing aggregated series from settings.");
			}
			if (result == 1)
			{
				intervalOccurrences.Remove(interval);
				intervals.Remove(interval);
				RaisePropertyChanged(Property.NameOf(() => Interval));
			}
			else
			{
				intervalOccurrences[interval] = result - 1;
			}
		}

		/// <summary>Gets the tickers list.</summary>
		public IEnumerable<string> Tickers => tickers;

		/// <summary>Sets the ticker.</summary>
		public string Ticker
		{
			// Retargets existing ticker series, or builds default panels when there are none; see
			// SetTicker.
			set
			{
				SetTicker(value);
			}
		}

		public ChartIntervals Interval
		{
			// Example: two series both on Min5 give intervals = {Min5}, so Min5 is returned. With
			// Min5 and Hour, or with no series at all, the settings default is used. Before any
			// settings exist, the enum default is returned.
			get
			{
				if (intervals.Count == 1)
				{
					return intervals.First();
				}
				if (settings != null)
				{
					return settings.DefaultInterval;
				}
				return default(ChartIntervals);
			}
			set
			{
				SetInterval(value);
			}
		}

		/// <summary>
		/// Handlers get null from the as-casts when the sender lacks the interface. The ticker and
		/// interval handlers throw on null, while the display-style handler ignores it.
		/// </summary>
		private void OnSeriesSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (sender == null)
			{
				throw new ArgumentNullException(nameof(sender));
			}
			switch (e.PropertyName)
			{
				case nameof(ITickerSeriesSettings.Ticker):
					SeriesSettingsTickerPropertyChangedHandler(sender as ITickerSeriesSettings);
					break;
				case nameof(IAggregatedMarketDataSeriesSettings.Interval):
					SeriesSettingsIntervalPropertyChangedHandler(sender as IAggregatedMarketDataSeriesSettings);
					break;
				case nameof(Series.Bars.IBarsSeriesSettings.DisplayStyle):
					MainSeriesSettingsDisplayStylePropertyChangedHandler(sender as Series.Bars.IBarsSeriesSettings);
					break;
			}
		}

		private void SeriesSettingsTickerPropertyChangedHandler(ITickerSeriesSettings tickerSeries)
		{
			if (tickerSeries == null)
			{
				throw new InvalidOperationException("Received the Ticker property change event from the object which doesn't implement " + typeof(ITickerSeriesSettings).Name);
			}
			string oldTicker;
			if (lastTickers.TryGetValue(tickerSeries, out oldTicker) == false)
			{
				throw new InvalidOperationException("Can't find old ticker value for the series settings to which property changes we're subscribed.");
			}
			// Moves one count from the old ticker to the new one, then records the new ticker as
			// the baseline for the next change.
			DecrementTickerCount(oldTicker);
			IncrementTickerCount(tickerSeries.Ticker);
			lastTickers[tickerSeries] = tickerSeries.Ticker;
		}

		private void SeriesSettingsIntervalPropertyChangedHandler(IAggregatedMarketDataSeriesSettings aggregatedSeries)
		{
			if (aggregatedSeries == null)
			{
				throw new InvalidOperationException("Received the " + intervalOccurrences + " property change event from the object which doesn't implement " + typeof(IAggregatedMarketDataSeriesSettings).Name);
			}
			ChartIntervals oldInterval;
			if (lastIntervals.TryGetValue(aggregatedSeries, out oldInterval) == false)
			{
				throw new InvalidOperationException("Can't find old ticker value for the series settings to which property changes we're subscribed.");
			}
			// Same swap as for tickers. Example: a series going from Min5 to Hour decrements Min5
			// and increments Hour, which may raise Interval twice.
			DecrementIntervalCount(oldInterval);
			IncrementIntervalCount(aggregatedSeries.Interval);
			lastIntervals[aggregatedSeries] = aggregatedSeries.Interval;
		}

		private void MainSeriesSettingsDisplayStylePropertyChangedHandler(Series.Bars.IBarsSeriesSettings barsSeries)
		{
			if (barsSeries == null)
			{
				return;
			}
			// Only the main bars series drives the chart-wide default style.
			if (barsSeries.IsMain == false)
			{
				return;
			}
			Series.Bars.BarsDisplayStyle newStyle = barsSeries.DisplayStyle;
			// Writing only on a difference keeps the round trip through OnSettingsPropertyChanged
			// and SetBarsStyle from looping.
			if (settings.DefaultBarsStyle != newStyle)
			{
				settings.DefaultBarsStyle = newStyle;
			}
			RaisePropertyChanged(() => BarsStyle);
		}

		private void SetTicker(string ticker)
		{
			// With no panels the ticker is applied by creating a default layout. Otherwise every
			// tracked ticker series switches to it, skipping series already on that ticker so they
			// raise no change.
			if (settings.Panels.Count == 0)
			{
				foreach (var panelSettings in ProduceDefaultPanels(ticker, Interval, HidePrePostMarket, presenter.TimeService, settings))
				{
					settings.Panels.Add(panelSettings);
				}
			}
			else
			{
				foreach (var series in tickerSeriesSet)
				{
					if (series.Ticker != ticker)
					{
						series.Ticker = ticker;
					}
				}
			}
		}

		/// <summary>
		/// A lazy iterator: now is read when enumeration starts, and each enumeration creates new
		/// panel and series objects. It yields exactly two panels, main bars first and volumes
		/// second, which is the order AddIndicatorItem depends on.
		/// </summary>
		public static IEnumerable<PanelSettings> ProducePanels(
			string ticker,
			ChartIntervals interval,
			bool hidePrePostMarket,
			ITimeService timeService,
			IChartSettings controlSettings)
		{
			DateTime now = timeService.GetTimeInLocalTimeZone();
			yield return new PanelSettings
			{
				Series = new System.Collections.ObjectModel.ObservableCollection<ISeriesSettings>
				{
					new Series.Bars.BarsSeriesSettings
					{
						Interval = interval,
						DataFrom = now - GetDataRangeByInterval(interval),
						IsMain = true,
						Name = Framework.Strings.T("Bars"),
						Ticker = ticker,
						FilterPhases = GetFilteredMarketPhases(hidePrePostMarket),
						ShowLotPrice = controlSettings.ShowLotPrice,
						ShowExecutionMarkers = controlSettings.ShowExecutionMarkers,
						DisplayStyle = controlSettings.DefaultBarsStyle
					}
				},
				RenderHQ = controlSettings.RenderHQ
			};
			// The volume panel has height 30 and takes its lot display flags from controlSettings.
			yield return new PanelSettings
			{
				Height = 30,
				Series = new System.Collections.ObjectModel.ObservableCollection<ISeriesSettings>
				{
					new Series.Volumes.VolumesSeriesSettings
					{
						Interval = interval,
						DataFrom = now - GetDataRangeByInterval(interval),
						Name = Framework.Strings.T("Volumes"),
						Ticker = ticker,
						FilterPhases = GetFilteredMarketPhases(hidePrePostMarket),
						AntiAliasing = true,
						ShowSizeInLots = controlSettings.ShowSizeInLots,
						ShowFractionalLots = controlSettings.ShowFractionalLots
					}
				},
				RenderHQ = controlSettings.RenderHQ
			};
		}

		/// <summary>
		/// Handlers of OverrideDefaultPanels may replace the default sequence. Because the default
		/// is lazy, nothing is built unless the returned sequence is enumerated.
		/// </summary>
		private IEnumerable<PanelSettings> ProduceDefaultPanels(
			string ticker,
			ChartIntervals interval,
			bool hidePrePostMarket,
			ITimeService timeService,
			IChartSettings controlSettings)
		{
			IEnumerable<PanelSettings> panels = ProducePanels(ticker, interval, hidePrePostMarket, timeService, controlSettings);
			var settings = new OverrideDefaultPanelsArgs(ticker, interval, hidePrePostMarket, timeService, controlSettings, panels);
			RaiseOverrideDefaultPanels(settings);
			// A handler may set Panels to null, which is rejected here instead of failing later
			// during enumeration.
			if (settings.Panels == null)
			{
				throw new InvalidOperationException("You can't set the value of " + typeof(OverrideDefaultPanelsArgs).Name + "." + Property.NameOf(() => settings.Panels) + " to null.");
			}
			return settings.Panels;
		}

		public event EventHandler<OverrideDefaultPanelsArgs> OverrideDefaultPanels;

		protected virtual void RaiseOverrideDefaultPanels(OverrideDefaultPanelsArgs e)
		{
			// Protected and virtual, so a subclass can change how the event is raised.
			EventUtil.Raise(OverrideDefaultPanels, this, e);
		}

		private void SetInterval(ChartIntervals interval)
		{
			// A single timestamp is used so that all retargeted series get the same DataFrom.
			var now = DateTime.Now;
			foreach (IAggregatedMarketDataSeriesSettings series in intervalSeriesSet)
			{
				// Series already on the requested interval keep their DataFrom. Example: switching
				// to Hour sets DataFrom to now minus 48 days only on series that were on another
				// interval.
				if (series.Interval != interval)
				{
					series.Interval = interval;
					series.DataFrom = now - GetDataRangeByInterval(interval);
				}
			}
			// Written only on a difference, because the write raises DefaultInterval and would
			// loop back through UpdateIntervalFromSetting.
			if (settings.DefaultInterval != interval)
			{
				settings.DefaultInterval = interval;
			}
		}

		private void SetBarsStyle(Series.Bars.BarsDisplayStyle newStyle)
		{
			// Only main bars series are restyled. The count is kept only to log when more than one
			// main series exists; all of them are still updated.
			int mainSeriesCount = 0;
			foreach (Series.Bars.IBarsSeriesSettings barsSeries in allBarsSeries.Where(s => s.IsMain))
			{
				mainSeriesCount++;
				if (barsSeries.DisplayStyle != newStyle)
				{
					barsSeries.DisplayStyle = newStyle;
				}
			}
			if (mainSeriesCount > 1)
			{
				logger.Error("There should be not more than one main series. Found: {0}", mainSeriesCount);
			}
			if (settings.DefaultBarsStyle != newStyle)
			{
				settings.DefaultBarsStyle = newStyle;
			}
		}

		private void SetDateFrom(DateTime dateFrom)
		{
			// Overwrites DataFrom on every aggregated series, whatever its interval.
			foreach (IAggregatedMarketDataSeriesSettings series in intervalSeriesSet)
			{
				series.DataFrom = dateFrom;
			}
		}

		/// <summary>
		/// Hiding means filtering exactly PostMarket, PreMarket and Trading; a new
		/// collection is assigned only when the existing one differs, to avoid needless reloads.
		/// </summary>
		private void SetHidePrePostMarket(bool newValue)
		{
			foreach (IAggregatedMarketDataSeriesSettings series in intervalSeriesSet)
			{
				if (newValue == true)
				{
					if ((series.FilterPhases.Count != 3)
						|| series.FilterPhases.Contains(TradeScheduleEventType.PostMarket) == false
						|| series.FilterPhases.Contains(TradeScheduleEventType.PreMarket) == false
						|| series.FilterPhases.Contains(TradeScheduleEventType.Trading) == false)
					{
						series.FilterPhases = GetFilteredMarketPhases(hidePrePostMarket: true);
					}
				}
				else
				{
					// When showing all phases, only a non-empty filter is replaced, so series
					// already unfiltered are left alone.
					if (series.FilterPhases.Count != 0)
					{
						series.FilterPhases = GetFilteredMarketPhases(hidePrePostMarket: false);
					}
				}
			}
			if (settings.HidePrePostMarket != newValue)
			{
				settings.HidePrePostMarket = newValue;
			}
		}

		/// <summary>
		/// Returns a new collection on each call, so no two series share one filter instance.
		/// </summary>
		private static System.Collections.ObjectModel.ObservableCollection<TradeScheduleEventType> GetFilteredMarketPhases(bool hidePrePostMarket)
		{
			if (hidePrePostMarket == false)
			{
				return new System.Collections.ObjectModel.ObservableCollection<TradeScheduleEventType>();
			}
			return new System.Collections.ObjectModel.ObservableCollection<TradeScheduleEventType>
			{
				TradeScheduleEventType.PostMarket,
				TradeScheduleEventType.PreMarket,
				TradeScheduleEventType.Trading
			};
		}

		private static TimeSpan GetDataRangeByInterval(ChartIntervals intervals)
		{
			// The dictionary indexer throws KeyNotFoundException for any interval missing from
			// defaultDataRanges.
			return defaultDataRanges[intervals];
		}

		public Series.Bars.BarsDisplayStyle BarsStyle
		{
			get
			{
				// Unlike Interval, this tests the number of bars series, not the number of
				// distinct styles. Two bars series with the same style still fall back to
				// settings.DefaultBarsStyle.
				if (allBarsSeries.Count == 1)
				{
					return allBarsSeries.First().DisplayStyle;
				}
				if (settings != null)
				{
					return settings.DefaultBarsStyle;
				}
				return Series.Bars.BarsDisplayStyle.Bar;
			}
			set
			{
				SetBarsStyle(value);
			}
		}

		public bool HidePrePostMarket
		{
			get
			{
				// False until settings exist; otherwise it mirrors the settings value.
				return settings != null && settings.HidePrePostMarket;
			}
			set
			{
				SetHidePrePostMarket(value);
			}
		}

		public Indicators.IndicatorItem AddIndicator
		{
			get
			{
				// The getter always returns a new placeholder item, so a bound selector shows no
				// real indicator as chosen.
				return new Indicators.AddIndicatorItem();
			}
			set
			{
				// Choosing the placeholder, or null, is a no-op, which prevents the
				// re-announcement below from re-triggering an add.
				if (value == null || value is Indicators.AddIndicatorItem)
				{
					return;
				}
				// Existing selections are cleared first, so the series created for the indicator
				// are the only selected ones.
				DeselectAll();

				AddIndicatorItem(value);
				// Raised asynchronously after the setter returns, so the binding re-reads the
				// getter and shows the placeholder again.
				uiDispatcher.RunOnDispatcher(
					() => RaisePropertyChanged(() => AddIndicator),
					AsyncInvocationType.Asynchronous,
					msTimeOut: 5000,
					priority: System.Windows.Threading.DispatcherPriority.Normal);
			}
		}

		/// <summary>
		/// Scans every bars series and keeps the last main one it finds; the result is null when
		/// none is main.
		/// </summary>
		private string GetMainTicker()
		{
			string mainTicker = null;
			foreach (Series.Bars.IBarsSeriesSettings series in allBarsSeries)
			{
				if (series.IsMain)
				{
					mainTicker = series.Ticker;
				}
			}
			return mainTicker;
		}

		private void AddIndicatorItem(Indicators.IndicatorItem item)
		{
			// A volume indicator reuses ProducePanels. Only the second panel, the volume one, is
			// added, with its series selected, and the bars panel is discarded.
			if (item is Indicators.VolumeIndicatorItem)
			{
				var mainTicker = GetMainTicker();
				if (mainTicker == null)
				{
					throw new InvalidOperationException("We couldn't find main bars series");
				}
				var panels = ProducePanels(mainTicker, Interval, HidePrePostMarket, presenter.TimeService, settings).ToList();
				settings.Panels.Add(panels[1]);
				panels[1].Series[0].IsSelected = true;
				return;
			}
			var metadata = IndicatorMetadata.GetMetadata(item.IndicatorType);
			ISeriesSettings inputBaseSeries = null;
			ISeriesSettings inputSeries = null;
			// Computed only for single-input volume indicators, where the volume series must match
			// the main bars ticker.
			var mainTickerString = (metadata.InputDataType == IndicatorDataType.Single &&
				metadata.DefaultInput == IndicatorDefaultInputType.Volume)
				? GetMainTicker() : null;
			// Picks the input from the first tracked series that matches. inputSeries is what the
			// indicator reads, possibly a wrapper or price provider, and inputBaseSeries is the
			// raw series used to find its panel. The loop stops at the first hit.
			foreach (ITickerSeriesSettings series in tickerSeriesSet)
			{
				switch (metadata.InputDataType)
				{
					case IndicatorDataType.Ohlcv:
						// OHLCV input wraps the main bars series in VwapParentSeriesSettings. OHLC
						// input below uses the main bars series directly.
						if (series is Series.Bars.BarsSeriesSettings && series.IsMain)
						{
							inputSeries = new VwapParentSeriesSettings((Series.Bars.BarsSeriesSettings)series);
							inputBaseSeries = series;
						}
						break;
					case IndicatorDataType.Ohlc:
						if (series is Series.Bars.BarsSeriesSettings && series.IsMain)
						{
							inputSeries = series;
							inputBaseSeries = series;
						}
						break;
					case IndicatorDataType.Single:
						switch (metadata.DefaultInput)
						{
							case IndicatorDefaultInputType.Open:
							case IndicatorDefaultInputType.High:
							case IndicatorDefaultInputType.Low:
							case IndicatorDefaultInputType.Close:
								// Open, High, Low and Close inputs each map to a provider that
								// pulls one price field from the main bars series.
								if (series is Series.Bars.BarsSeriesSettings && series.IsMain)
								{
									Type providerType;
									switch (metadata.DefaultInput)
									{
										case IndicatorDefaultInputType.Open:
											providerType = typeof(OpenPriceDataProvider);
											break;
										case IndicatorDefaultInputType.High:
											providerType = typeof(HighPriceDataProvider);
											break;
										case IndicatorDefaultInputType.Low:
											providerType = typeof(LowPriceDataProvider);
											break;
										case IndicatorDefaultInputType.Close:
											providerType = typeof(ClosePriceDataProvider);
											break;
										default: throw new InvalidOperationException("Unreachable code reached got input type " + metadata.DefaultInput + " where only OHLC was expected");
									}
									inputSeries = new Series.Indicator.IndicatorSeriesSettings
									{
										IndicatorType = providerType,
										ParentSettings = series,
									};
									inputBaseSeries = series;
								}
								break;
							case IndicatorDefaultInputType.Volume:
								// Volume input uses a volume series whose ticker equals the main
								// bars ticker; if no main series exists, mainTickerString is null.
								if (series is Series.Volumes.VolumesSeriesSettings && series.Ticker == mainTickerString)
								{
									inputSeries = new Series.Indicator.IndicatorSeriesSettings
									{
										IndicatorType = typeof(VolumePriceDataProvider),
										ParentSettings = series,
									};
									inputBaseSeries = series;
								}
								break;
							default:
								throw new InvalidOperationException("Unsupported default input for single series: " + metadata.DefaultInput);
						}
						break;
					default:
						throw new InvalidOperationException("Unsupported indicator input type " + metadata.InputDataType);
				}
				if (inputSeries != null)
				{
					break;
				}
			}
			// No matching series means the indicator cannot be placed, and this throws.
			if (inputBaseSeries == null)
			{
				throw new InvalidOperationException(
					"Couldn't find default input for the indicator " + item.IndicatorType.Name + ", input type = " + metadata.InputDataType + ", default input = " + metadata.DefaultInput);
			}

			PanelSettings panel = null;
			// A panel is looked up only when the indicator draws on its source's panel. Otherwise
			// panel stays null until a SeparatePanel transformer creates one.
			if (metadata.DestinationPanel == DestinationPanelType.SameAsSource)
			{
				foreach (var p in settings.Panels)
				{
					if (p.Series.Contains(inputBaseSeries))
					{
						panel = p;
						break;
					}
				}
				if (panel == null)
				{
					throw new InvalidOperationException("Couldn't find the panel for the input");
				}
			}
			// A non-transformable indicator becomes one selected line series. A generic indicator
			// type is closed over DateTime before use.
			if (metadata.CanBeTransformed == false)
			{
				var singleSeries = new Series.Indicator.IndicatorSeriesSettings
				{
					DisplayStyle = Series.Xy.XyDisplayStyle.Line,
					AntiAliasing = true,
					LineColor = (StorableColor)metadata.LineColor,
					FillColor = (StorableColor)metadata.FillColor,
					LineThickness = 2,
					Name = metadata.DisplayName,
					IndicatorType = item.IndicatorType.IsGenericTypeDefinition ? item.IndicatorType.MakeGenericType(typeof(DateTime)) : item.IndicatorType,
					IndicatorParameters = metadata.GetDefaultParameters(),
					ParentSettings = inputSeries,
					IsSelected = true,
				};
				if (metadata.DestinationPanel == DestinationPanelType.SameAsSource)
				{
					if (panel == null)
					{
						throw new InvalidOperationException("Couldn't find the panel for the input");
					}
					panel.Series.Add(singleSeries);
				}
				else
				{
					settings.Panels.Add(new PanelSettings
					{
						Height = 30,
						Series = new System.Collections.ObjectModel.ObservableCollection<ISeriesSettings>
						{
							singleSeries,
						},
						RenderHQ = settings.RenderHQ
					});
				}
			}
			else
			{
				// The base series computes the indicator but is never added to a panel; only the
				// transformer output series, each parented to it, are displayed.
				var baseSeries = new Series.Indicator.IndicatorSeriesSettings
				{
					IndicatorType = item.IndicatorType.IsGenericTypeDefinition ? item.IndicatorType.MakeGenericType(typeof(DateTime)) : item.IndicatorType,
					IndicatorParameters = metadata.GetDefaultParameters(),
					ParentSettings = inputSeries,
				};
				IEnumerable<TransformProviderRecord> transformers = metadata.GetTransformers(typeof(object));
				// Only the first transformer's series is selected.
				bool selected = true;
				foreach (TransformProviderRecord transformer in transformers)
				{
					var subMetadata = IndicatorMetadata.GetMetadata(transformer.ProviderType);
					var seriesItem = new Series.Indicator.IndicatorSeriesSettings
					{
						DisplayStyle = Series.Xy.XyDisplayStyle.Line,
						AntiAliasing = true,
						LineColor = (StorableColor)subMetadata.LineColor,
						FillColor = (StorableColor)subMetadata.FillColor,
						LineThickness = 2,
						Name = subMetadata.DisplayName,
						IndicatorType = transformer.ProviderType.IsGenericTypeDefinition ? transformer.ProviderType.MakeGenericType(typeof(DateTime)) : transformer.ProviderType,
						IsSelected = selected
					};
					seriesItem.ParentSettings = baseSeries;
					selected = false;

					switch (transformer.DestinationPanel)
					{
						// SameAsPreviousTransformer reuses panel, which a SeparatePanel
						// transformer reassigns. Example: transformers [SeparatePanel,
						// SameAsPreviousTransformer] put both series in the one new panel. A
						// SameAsPreviousTransformer with no earlier panel throws.
						case DestinationPanelType.SameAsSource:
						case DestinationPanelType.SameAsPreviousTransformer:
							if (panel == null)
							{
								throw new InvalidOperationException("Couldn't find the panel for the input");
							}
							panel.Series.Add(seriesItem);
							break;
						case DestinationPanelType.SeparatePanel:
							panel = new PanelSettings
							{
								Height = 30,
								Series = new System.Collections.ObjectModel.ObservableCollection<ISeriesSettings>
								{
									seriesItem
								},
								RenderHQ = settings.RenderHQ
							};
							settings.Panels.Add(panel);
							break;
						default:
							throw new InvalidOperationException("Unsupported destination panel type: " + transformer.DestinationPanel);
					}
				}
			}
		}

		/// <summary>
		/// Clears selection on every series and on every annotation in every annotation group of
		/// every panel.
		/// </summary>
		private void DeselectAll()
		{
			foreach (var panelSettings in settings.Panels)
			{
				foreach (var series in panelSettings.Series)
				{
					series.IsSelected = false;
				}

				foreach (var annotation in panelSettings.Annotations.Values.SelectMany(a => a))
				{
					annotation.IsSelected = false;
				}
			}
		}
	}
}
