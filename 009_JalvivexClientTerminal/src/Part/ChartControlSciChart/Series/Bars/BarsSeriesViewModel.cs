using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.ComponentModel;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.RenderableSeries;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.ClientApi.Data.NewHistory.Ohlcv;
using Jalvivex.ClientApi.Data.MarketSchedule.Cache;
using Jalvivex.Common.Time;
using Jalvivex.ClientApi.Data;
using System.Windows;
using Jalvivex.ClientApi.Data.NewHistory.Ohlc;
using Jalvivex.ClientTerminal.Framework.Wpf.Services;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars
{
	/// <summary>
	/// The designated viewmodel class for Bars series.
	/// </summary>
	/// <remarks>
	/// This viewmodel should be used for series of Open,High,Low,Close data type. <see cref="OhlcDataPoint"/> and <see cref="BarsSeriesSettings"/>
	/// It supports <see cref="BarsDisplayStyle.Bar"/>, <see cref="BarsDisplayStyle.Candle"/>, <see cref="BarsDisplayStyle.Linear"/>, <see cref="BarsDisplayStyle.Mountain"/> styles (of
	/// type <see cref="BarsDisplayStyle"/>) and their "digital" variants <see cref="BarsDisplayStyle.DigitalLine"/> and <see cref="BarsDisplayStyle.DigitalMountain"/>.
	/// It is the most common viewmodel for any chart since Bars of some time interval (generally known as bar's resolution) is the finest price
	/// quote aggregation method so far and is the only one that allows to easily create any other aggregation methods viewmodels like trading volume viewmodels,
	/// where one would want to aggregate Open,High,Low,Close, and Volume quotes based on bars of some other resolution.
	/// The implementation of this viewmodel is based on <see cref="CommonExtendedSeriesViewModel{TDataPoint,TSettings,TDataProviderSettings}"/> class.
	/// </remarks>
	public abstract class BarsSeriesViewModel : CommonExtendedSeriesViewModel<OhlcDataPoint, BarsSeriesSettings, OhlcProviderSettings>
	{
		/// <summary>
		/// Holds the bars in column form; created once by GetDataSeries, and every point accessor
		/// and insert/update method reads or writes it directly.
		/// </summary>
		private OhlcDataSeries<DateTime, double> dataSeries;

		/// <summary>
		/// Main constructor for the class. Performs all needed operations to bring BarsSeriesViewModel into a minimal working state.
		/// Create the viewmodel by invoking the <see cref="Create"/> method and pass an instance of <see cref="BarsSeriesSettings"/> class as a "settings" parameter.
		/// The viewmodel will use the <see cref="BarsSeriesSettings.Ticker"/> and <see cref="BarsSeriesSettings.Interval"/> properties of this setting class to define what data should be received.
		/// </summary>
		/// <param name="uiContextChecker">Context control interceptor for the UI Dispatcher. Pass if you might need access to certain UI objects in this viewmodel</param>
		/// <param name="backgroundContextChecker">Context control interceptor for the background Dispatcher. Pass if you might need to use this background thread in this viewmodel</param>
		/// <param name="settings">Settings class instance used to store settings of the series. Use <see cref="BarsSeriesSettings"/> here</param>
		/// <param name="context">Context class object that can be used to access various objects (i.e. services) of the client</param>
		protected BarsSeriesViewModel(IContextCheckingInterceptor uiContextChecker, IContextCheckingInterceptor backgroundContextChecker, BarsSeriesSettings settings, PanelLayerContext context, IHistoryDataManager dataManager, IMarketScheduleCacheManager marketScheduleCacheManager, ITimeService timeService, ISymbolsService symbolsService)
            : base(uiContextChecker, backgroundContextChecker, settings, context, dataManager, 2, marketScheduleCacheManager, timeService, symbolsService)
		{
			// The base constructor has already run with settings by this point, so this check only
			// guards the event subscription below.
			if (settings == null)
				throw new ArgumentNullException("settings");

			// Unsubscribed in Dispose; without that, the settings object would keep this viewmodel
			// alive and keep driving its renderer.
			Settings.PropertyChanged +=OnSettingsPropertyChanged;
		}

        /// <summary>
        /// This factory method will create an instance of <see cref="BarsSeriesViewModel"/> class with all parameters set to specified values
        /// The method properly handles context switching thus allowing it to be invoked from any context.
        /// </summary>
        /// <param name="settings">Instance of <see cref="BarsSeriesSettings"/> class containing settings for the series. The viewmodel uses <see cref="BarsSeriesSettings.Ticker"/> and <see cref="BarsSeriesSettings.Interval"/> settings to request data from the <paramref name="dataManager"/></param>
        /// <param name="context">Context class object that can be used to access various objects (i.e. services) of the client</param>
        /// <param name="dataManager">The manager of historical data connection used by the viewmodel to subscribe for the data</param>
        /// <param name="marketScheduleCacheManager">Server market schedule cache manager instance.</param>
        /// <param name="timeService">Time service that provides access to a monotonous time source. Use it instead of <see cref="DateTime.UtcNow"/></param>
        /// <param name="dataService">The client data service which could be used to get information about the instruments.</param>
        /// <returns>The created <see cref="BarsSeriesViewModel"/> object that can be used further to dispose the viewmodel</returns>
        public static new BarsSeriesViewModel Create(BarsSeriesSettings settings, PanelLayerContext context, IHistoryDataManager dataManager, IMarketScheduleCacheManager marketScheduleCacheManager, ITimeService timeService, IDataService dataService)
        {
			// Construction goes through the proxy creator so that calls from the wrong dispatcher
			// are intercepted; the constructor is protected and the class abstract for that
			// reason.
			return ContextCheckingProxyCreator.Instance.Create<BarsSeriesViewModel, IAbstractSeriesViewModelUI<DateTime, OhlcDataPoint>, IAbstractSeriesViewModelBg<DateTime, OhlcDataPoint>>(settings, context, dataManager, marketScheduleCacheManager, timeService, dataService);
		}

		/// <summary>
		/// This method is invoked by a base class or by the framework itself on appropriate occasions when the viewmodel needs to change its data provider.
		/// It's simplest implementation is just <code>return GetDataProvider(dataManager)</code>.
		/// </summary>
		/// <param name="dataManager">The manager of historical data connection used by the viewmodel to subscribe for the data</param>
		/// <returns><see cref="IHistoryDataProvider{TKey,TDataPoint,TSettings}"/> object acquired form the provided <paramref name="dataManager" />. Usually <see cref="GetDataProvider"/> method is used for this</returns>
		/// <seealso cref="GetDataProvider"/>
		protected override IHistoryDataProvider<DateTime, OhlcDataPoint, OhlcProviderSettings> ChangeDataProvider(IHistoryDataManager dataManager)
		{
			return GetDataProvider(dataManager);
		}

		private IOhlcDataProvider GetDataProvider(IHistoryDataManager dataManager)
		{
			return dataManager.GetProvider<IOhlcDataProvider>(GetDataProviderSettings());
		}

		private static OhlcProviderSettings GetDataProviderSettings(BarsSeriesSettings settings)
		{
			// FilterPhases is copied into an array, so later edits to the settings list do not
			// change a provider that was already requested.
			return new OhlcProviderSettings(settings.Ticker, settings.Interval, settings.FilterPhases.ToArray(), settings.ShowLotPrice);
		}

		/// <summary>
		/// Lets callers describe the provider for a settings object without building a viewmodel.
		/// </summary>
		public static IDataProviderParameters GetDataProviderParameters(BarsSeriesSettings settings)
		{
			return new DataProviderParameters(typeof(IOhlcDataProvider), GetDataProviderSettings(settings));
		}

		private OhlcProviderSettings GetDataProviderSettings()
		{
			return GetDataProviderSettings(Settings);
		}

		protected override bool DataProviderIsConsistent(IHistoryDataProvider<DateTime, OhlcDataPoint, OhlcProviderSettings> dataProvider)
		{
			// ShowLotPrice is part of the provider settings, so a provider obtained before it was
			// toggled no longer matches and must be replaced.
			return base.DataProviderIsConsistent(dataProvider) && dataProvider.Settings.ShowLotPrice == Settings.ShowLotPrice; 
		}

		/// <summary>
		/// This method is called by the base viewmodel whenever it needs to generate an empty point with an X,
		/// that is still not returned by a data provider.
		/// Generally these values are supposed to be empty (i.e. <see cref="double.NaN" />) in order to display a period of no data.
		/// </summary>
		/// <param name="x">X coordinate of the new datapoint</param>
		/// <returns>Empty datapoint with only X coordinate specified</returns>
		protected override OhlcDataPoint CreateEmptyPoint(DateTime x)
		{
			// All four prices are NaN, which IsEmpty detects through Close, so gaps in the data
			// draw as breaks in the series.
			return new OhlcDataPoint(x, double.NaN, double.NaN, double.NaN, double.NaN);
		}

		protected override bool IsEmpty(int pointIndex)
		{
            // Only Close is tested; a point counts as empty exactly when its Close is NaN.
            return double.IsNaN(dataSeries.CloseValues[pointIndex]);
		}


		private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

		#region Bar Type

		/// <summary>
		/// Starts at the enum default and changes only in UpdateLastY; the marker colour is derived
		/// from it.
		/// </summary>
		private BarType currentBarType;

		protected override void UpdateLastY(OhlcDataPoint dataPoint)
		{
			// The diagnostic check is skipped entirely unless tracing is enabled, since it reads
			// the previous point on every update.
			if (logger.IsTraceEnabled)
			{
				if (PointCount > 0)

				{
					var lastDataPoint = this[PointCount - 1];

					// A single live update is expected to extend the bar at most on one side; both
					// sides widening at once is logged as unusual but still applied.
					if (dataPoint.High > lastDataPoint.High && dataPoint.Low < lastDataPoint.Low)
					{
						logger.Trace("Strange behavoir for {0} {1}: bar's high and low are updated simultaneously. old [{2}], new [{3}]", Settings.Ticker, Settings.Interval, lastDataPoint, dataPoint);
					}
				}

			}

			// Open equal to Close counts as Up. For example, Open 10 and Close 10 gives Up; Open
			// 10.5 and Close 10 gives Down.
			var barType = dataPoint.Open > dataPoint.Close ? BarType.Down : BarType.Up;
			if (barType != currentBarType)
			{
				currentBarType = barType;
				// The marker is refreshed only when the direction flips, not on every tick.
				UpdateLastValueMarkerForeground();
			}
			base.UpdateLastY(dataPoint);
		}

		protected override Color LastValueMarkerForegroundColor
		{
			get
			{
				// Line and mountain styles have a single colour, so the up/down choice applies
				// only to Bar and Candle.
				if (Settings.DisplayStyle != BarsDisplayStyle.Bar && Settings.DisplayStyle != BarsDisplayStyle.Candle)
					return base.LastValueMarkerForegroundColor;

				switch (currentBarType)
				{
					case BarType.Up:
						return Settings.LineColor;
					case BarType.Down:
						return Settings.DownLineColor;
					default:
						// Reached only if BarType gains a member that is not handled here.
						throw new InvalidOperationException("Unsupported bar type: " + currentBarType);
				}
			}
		}

		#endregion


		#region Series attributes support

		private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			switch (args.PropertyName)
			{
				case "ShowLotPrice":
					// ShowLotPrice alters the provider settings, so new data has to be requested;
					// redrawing alone would not be enough.
					RequestDataProviderUpdate();
					break;

				case "DisplayStyle":
					// Changing style replaces the whole renderer, because each style uses a
					// different renderable series type.
					ChartSeriesViewModel.RenderSeries = GetRenderer();
					// The marker rule depends on the style; see LastValueMarkerForegroundColor.
					UpdateLastValueMarkerForeground();
					break;

				// Each colour change touches only the renderer types that have that property. A
				// renderer of any other type is left alone and picks the colour up in
				// SetUpSciChartRenderer the next time it is created.
				case "LineColor":
					if (ChartSeriesViewModel.RenderSeries is FastOhlcRenderableSeries ohlcSeries)
					{
						ohlcSeries.StrokeUp = Settings.LineColor;
					}
					else if (ChartSeriesViewModel.RenderSeries is FastCandlestickRenderableSeries candleSeries)
					{
						candleSeries.StrokeUp = Settings.LineColor;
					}
					break;

				case "DownLineColor":
					if (ChartSeriesViewModel.RenderSeries is FastOhlcRenderableSeries ohlcSeries_2)
					{
						ohlcSeries_2.StrokeDown = Settings.DownLineColor;
						InvalidateSeries(ohlcSeries_2);
					}
					else if (ChartSeriesViewModel.RenderSeries is FastCandlestickRenderableSeries candleSeries_2)
					{
						candleSeries_2.StrokeDown = Settings.DownLineColor;
						InvalidateSeries(candleSeries_2);
					}
					// The marker uses DownLineColor while the latest bar is falling.
					UpdateLastValueMarkerForeground();
					break;

				case "FillColor":
					if (ChartSeriesViewModel.RenderSeries is FastCandlestickRenderableSeries candleSeries_3)
					{
						candleSeries_3.FillUp = BrushManager.GetSolidColorBrush(Settings.FillColor);
						InvalidateSeries(candleSeries_3);
					}
					else if (ChartSeriesViewModel.RenderSeries is FastMountainRenderableSeries mountainSeries)
					{
						mountainSeries.Fill = BrushManager.GetSolidColorBrush(Settings.FillColor);
					}
					break;

				case "DownFillColor":
					if (ChartSeriesViewModel.RenderSeries is FastCandlestickRenderableSeries candleSeries_4)
					{
						candleSeries_4.FillDown = BrushManager.GetSolidColorBrush(Settings.DownFillColor);
						InvalidateSeries(candleSeries_4);
					}
					break;
			}
		}

		#endregion

		protected override IDataSeries<DateTime, double> GetDataSeries()
		{
			// A second data series would leave this viewmodel's points out of step with the one
			// the chart is bound to.
			if (dataSeries != null)
				throw new InvalidOperationException("This method is intended to be run only once");
			return dataSeries = new OhlcDataSeries<DateTime, double>();
		}

		/// <summary>
		/// Called by the base when it needs a renderer; the matching colours are applied afterwards
		/// in SetUpSciChartRenderer.
		/// </summary>
		protected override BaseRenderableSeries GetSciChartRenderer()
		{
			return GetSciChartRenderer(Settings.DisplayStyle);
		}

		/// <summary>
		/// Digital variants share the renderer of their plain style and differ only in
		/// IsDigitalLine, which draws steps instead of sloped segments.
		/// </summary>
		private static BaseRenderableSeries GetSciChartRenderer(BarsDisplayStyle displayStyle)
		{
			switch (displayStyle)
			{
				case BarsDisplayStyle.Bar:
					return new FastOhlcRenderableSeries();
				case BarsDisplayStyle.Candle:
					return new FastCandlestickRenderableSeries();
				case BarsDisplayStyle.Linear:
				case BarsDisplayStyle.DigitalLine:
					return new FastLineRenderableSeries
					{
						IsDigitalLine = displayStyle == BarsDisplayStyle.DigitalLine
					};
				case BarsDisplayStyle.Mountain:
				case BarsDisplayStyle.DigitalMountain:
					// The extended mountain type is expected to still be a
					// FastMountainRenderableSeries, so SetUpSciChartRenderer and the fill handler
					// can recognise it.
					return new Xy.FastMountainRenderableSeriesEx
					{
						IsDigitalLine = displayStyle == BarsDisplayStyle.DigitalMountain
					};
				default:
					throw new InvalidOperationException("Bar series display style " + displayStyle + " is not supported.");
			}
		}

		protected override BaseRenderableSeries SetUpSciChartRenderer(BaseRenderableSeries renderableSeries)
		{
			// The base setup runs first, so the style-specific colours set below take precedence
			// over anything it assigns.
			renderableSeries = base.SetUpSciChartRenderer(renderableSeries);
			if (renderableSeries is FastOhlcRenderableSeries ohlcSeries)
			{
				ohlcSeries.StrokeUp = Settings.LineColor;
				ohlcSeries.StrokeDown = Settings.DownLineColor;
			}
			else if (renderableSeries is FastCandlestickRenderableSeries candleSeries)
			{
				candleSeries.StrokeUp = Settings.LineColor;
				candleSeries.FillUp = BrushManager.GetSolidColorBrush(Settings.FillColor);
				candleSeries.StrokeDown = Settings.DownLineColor;
				candleSeries.FillDown = BrushManager.GetSolidColorBrush(Settings.DownFillColor);
			}
			else if (renderableSeries is FastMountainRenderableSeries mountainSeries)
			{
				mountainSeries.Fill = BrushManager.GetSolidColorBrush(Settings.FillColor);
			}
			return renderableSeries;
		}

		/// <summary>
		/// Builds a new point from the four column arrays on each access; writing to the returned
		/// value does not change the series.
		/// </summary>
		protected override OhlcDataPoint this[int pointIndex]
		{
			get
			{
				return new OhlcDataPoint(dataSeries.XValues[pointIndex], dataSeries.OpenValues[pointIndex],
					dataSeries.HighValues[pointIndex], dataSeries.LowValues[pointIndex], dataSeries.CloseValues[pointIndex]);
			}
		}

		protected override void InsertPoint(int index, OhlcDataPoint dataPoint, bool notify = true)
		{
			// Inserting at PointCount means appending, which takes the cheaper Append path in the
			// data series.
			if (index == this.PointCount)
			{
				dataSeries.Append(dataPoint.X, dataPoint.Open, dataPoint.High, dataPoint.Low, dataPoint.Close);
			}
			else
			{
				dataSeries.Insert(index, dataPoint.X, dataPoint.Open, dataPoint.High, dataPoint.Low, dataPoint.Close);
			}
			// The data series is updated before the base call, so base bookkeeping sees the new
			// point already stored.
			base.InsertPoint(index, dataPoint, notify);
		}

		protected override OrderedDataPoint<DateTime, OhlcDataPoint> InsertPoints(int index, IList<OhlcDataPoint> list, bool notify = true)
		{
			if (logger.IsTraceEnabled)
			{
				// The entire list is formatted only when tracing is on, because it may be a long
				// history batch.
				logger.Trace("Inserting list of datapoints into the dataSeries {0} {1}: \r\n{2}", Settings.Ticker, Settings.Interval, string.Join("\r\n", list.Select(x => x.ToString())));
			}

			// The columns are enumerated separately, so the list has to stay unchanged until the
			// call returns.
			if (index == this.PointCount)
			{
				dataSeries.Append(list.Select(t => t.X), list.Select(t => t.Open), list.Select(t => t.High),
					list.Select(t => t.Low), list.Select(t => t.Close));
			}
			else
			{
				dataSeries.InsertRange(index, list.Select(t => t.X), list.Select(t => t.Open), list.Select(t => t.High),
					list.Select(t => t.Low), list.Select(t => t.Close));
			}
			return base.InsertPoints(index, list, notify);
		}

		protected override void UpdatePoint(OhlcDataPoint dataPoint)
		{
			// The data series locates the bar by its X value, so the point's time must match a bar
			// that already exists.
			dataSeries.Update(dataPoint.X, dataPoint.Open, dataPoint.High, dataPoint.Low, dataPoint.Close);
			base.UpdatePoint(dataPoint);
		}

		public override void Dispose()
		{
			Settings.PropertyChanged -= OnSettingsPropertyChanged;
			base.Dispose();
		}


		/// <summary>
		/// These accessors take an index that must lie within 0 to PointCount minus 1.
		/// </summary>
		public double GetHighValue(int pointIndex)
		{
			return dataSeries.HighValues[pointIndex];
		}

		public double GetLowValue(int pointIndex)
		{
			return dataSeries.LowValues[pointIndex];
		}

		public double GetCloseValue(int pointIndex)
		{
			return dataSeries.CloseValues[pointIndex];
		}
	}
}
