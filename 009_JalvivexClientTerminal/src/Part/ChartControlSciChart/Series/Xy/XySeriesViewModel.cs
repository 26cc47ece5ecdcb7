/*
 * Generic base view model for series whose points have a DateTime X and a double Y. It owns a
 * single XyDataSeries, created once by GetDataSeries. Each point insert or update is written into
 * that chart series before the base bookkeeping runs. The SciChart renderer is chosen from
 * Settings.DisplayStyle and styled from the settings colours and thickness. A settings listener,
 * attached in the constructor and detached in Dispose, swaps the renderer or restyles it when a
 * setting changes.
 */
using System;
using System.Linq;
using System.Windows;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.RenderableSeries;
using Jalvivex.ClientApi.Data.MarketSchedule.Cache;
using Jalvivex.ClientTerminal.Framework.Wpf.Services;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Time;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Xy
{
	public abstract class XySeriesViewModel<TDataPoint, TSeriesSettings, TDataProviderSettings> :
        AbstractExtendedSeriesViewModel<TDataPoint, TSeriesSettings, TDataProviderSettings>
		where TDataPoint : IXyDataPoint<DateTime, double>
		where TSeriesSettings : class, IXySeriesSettings
		where TDataProviderSettings : IDataProviderSettings
	{
		/// <summary>
		/// Null until GetDataSeries runs. The insert, update and IsEmpty overrides dereference it,
		/// so GetDataSeries must run before any of them.
		/// </summary>
		private XyDataSeries<DateTime, double> dataSeries;

		protected XySeriesViewModel(
            IContextCheckingInterceptor uiContextChecker, IContextCheckingInterceptor backgroundContextChecker, 
            TSeriesSettings settings, PanelLayerContext context,
		    IHistoryDataManager dataManager, 
            ITickerDataProviderInfo<DateTime, TDataPoint, TDataProviderSettings> dataProviderInfo,
            IAggregatedSeriesInfoProvider seriesInfo, 
            int defaultYDecimalPlaces, 
            IMarketScheduleCacheManager marketScheduleCacheManager, 
            ITimeService timeService, ISymbolsService symbolsService)
			: base(
                uiContextChecker, backgroundContextChecker, settings, context, dataManager, 
                dataProviderInfo, seriesInfo, defaultYDecimalPlaces, marketScheduleCacheManager, timeService, symbolsService)
		{
			// This subscription is removed in Dispose; without that, the settings object would
			// keep this view model alive.
			Settings.PropertyChanged += OnSettingsPropertyChanged;
		}

		private void OnSettingsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
		{
			switch (args.PropertyName)
			{
				// A display style change builds a whole new renderer through GetRenderer and
				// replaces the current one.
				case nameof(IXySeriesSettings.DisplayStyle):
					ChartSeriesViewModel.RenderSeries = GetRenderer();
					break;
				// Line colour reaches only the point markers of impulse and scatter renderers;
				// other renderers are not restyled here.
				case nameof(ISeriesSettings.LineColor):
					{
						var impulseRenderer = ChartSeriesViewModel.RenderSeries as FastImpulseRenderableSeriesEx;
						if (impulseRenderer != null)
						{
							impulseRenderer.ActualPointMarker.Stroke = Settings.LineColor;
						}

						var scatterRenderer = ChartSeriesViewModel.RenderSeries as XyScatterRenderableSeriesEx;
						if (scatterRenderer != null)
						{
							scatterRenderer.ActualPointMarker.Stroke = Settings.LineColor;
						}
						break;
					}
				// Line thickness is likewise applied only to impulse and scatter point markers.
				case nameof(ISeriesSettings.LineThickness):
					{
						var impulseRenderer = ChartSeriesViewModel.RenderSeries as FastImpulseRenderableSeriesEx;
						if (impulseRenderer != null)
						{
							impulseRenderer.ActualPointMarker.StrokeThickness = Settings.LineThickness;
						}

						var scatterRenderer = ChartSeriesViewModel.RenderSeries as XyScatterRenderableSeriesEx;
						if (scatterRenderer != null)
						{
							scatterRenderer.ActualPointMarker.StrokeThickness = Settings.LineThickness;
						}
						break;
					}

				// Fill colour goes to the column fill through the virtual hook, then to the
				// impulse marker, the mountain fill and the scatter marker. Only the impulse
				// renderer is explicitly invalidated afterwards.
				case nameof(ISeriesSettings.FillColor):
					ChangeColumnRendererFillColor();

					{
						var impulseRenderer = ChartSeriesViewModel.RenderSeries as FastImpulseRenderableSeriesEx;
						if (impulseRenderer != null)
						{
							impulseRenderer.ActualPointMarker.Fill = Settings.FillColor;
							InvalidateSeries(impulseRenderer);
						}
					}

					{
						var mountainRenderer = ChartSeriesViewModel.RenderSeries as FastMountainRenderableSeriesEx;
                        if (mountainRenderer != null)
						{
							mountainRenderer.Fill = BrushManager.GetSolidColorBrush(Settings.FillColor);
						}
					}
					{
						var scatterRenderer = ChartSeriesViewModel.RenderSeries as XyScatterRenderableSeriesEx;
						if (scatterRenderer != null)
						{
							scatterRenderer.ActualPointMarker.Fill = Settings.FillColor;
						}
						break;
					}
			}
		}

        /// <summary>
        /// Virtual so that subclasses can change how a column renderer takes the fill colour.
        /// </summary>
        protected virtual void ChangeColumnRendererFillColor()
        {
            var columnRenderer = ChartSeriesViewModel.RenderSeries as FastColumnRenderableSeriesEx;
            if (columnRenderer != null)
            {
                columnRenderer.Fill = BrushManager.GetSolidColorBrush(Settings.FillColor);
            }
        }

        protected XyDataSeries<DateTime, double> XyDataSeries => dataSeries;

        /// <summary>
        /// Throws on a second call, so the view model holds exactly one chart data series for its
        /// lifetime.
        /// </summary>
        protected override IDataSeries<DateTime, double> GetDataSeries()
		{
			if (dataSeries != null)
			{
				throw new InvalidOperationException("This method is intended to be run only once");
			}

			dataSeries = new XyDataSeries<DateTime, double>();

			return dataSeries;
		}

		protected override BaseRenderableSeries GetSciChartRenderer()
		{
			return GetSciChartRenderer(Settings.DisplayStyle);
		}

		/// <summary>
		/// Line and DigitalLine both produce a plain FastLineRenderableSeries, which differ only in
		/// IsDigitalLine. Any display style without a case throws.
		/// </summary>
		private static BaseRenderableSeries GetSciChartRenderer(XyDisplayStyle displayStyle)
		{
			BaseRenderableSeries renderableSeries;

			switch (displayStyle)
			{
				case XyDisplayStyle.Columns:
					renderableSeries = new FastColumnRenderableSeriesEx();
					break;
				case XyDisplayStyle.Impulse:
					renderableSeries = new FastImpulseRenderableSeriesEx();
					break;
				case XyDisplayStyle.Line:
				case XyDisplayStyle.DigitalLine:
					renderableSeries = new FastLineRenderableSeries
					{
						IsDigitalLine = displayStyle == XyDisplayStyle.DigitalLine,
					};
					break;
				case XyDisplayStyle.Mountain:
				case XyDisplayStyle.DigitalMountain:
					renderableSeries = new FastMountainRenderableSeriesEx
					{
						IsDigitalLine = displayStyle == XyDisplayStyle.DigitalMountain,
					};
					break;
				case XyDisplayStyle.Scatter:
					renderableSeries = new XyScatterRenderableSeriesEx();
					break;
				default:
					throw new InvalidOperationException($"XY series display style {displayStyle} is not supported.");
			}

			return renderableSeries;
		}

		/// <summary>
		/// Runs the base setup first, then applies the fill colour to column and mountain renderers
		/// and marker styling to impulse and scatter renderers.
		/// </summary>
		protected override BaseRenderableSeries SetUpSciChartRenderer(BaseRenderableSeries renderableSeries)
		{
			renderableSeries = base.SetUpSciChartRenderer(renderableSeries);

            var columnSeries = renderableSeries as FastColumnRenderableSeriesEx;
            if (columnSeries != null)
			{
                columnSeries.Fill = BrushManager.GetSolidColorBrush(Settings.FillColor);
            }

            var position2Series = renderableSeries as FastImpulseRenderableSeriesEx;
            if (position2Series != null)
			{
                InitPointMarker(position2Series);
            }

            // This check uses SciChart's base mountain type, so it also matches mountain renderers
            // that are not the Ex subclass.
            var fastMountainRenderableSeries = renderableSeries as FastMountainRenderableSeries;
            if (fastMountainRenderableSeries != null)
            {
                fastMountainRenderableSeries.Fill = BrushManager.GetSolidColorBrush(Settings.FillColor);
            }

            var xyScatterSeries = renderableSeries as XyScatterRenderableSeriesEx;
            if(xyScatterSeries != null)
            {
                InitPointMarker(xyScatterSeries);
            }
			return renderableSeries;
		}

        /// <summary>
        /// Defers marker styling until the renderer raises Loaded. The handler removes itself
        /// first, so it runs only once per renderer.
        /// </summary>
        private void InitPointMarker(IBaseRenderableSeriesEx renderableSeries)
        {
            RoutedEventHandler initDelegate = null;
            initDelegate = (sender, args) =>
            {
                renderableSeries.Loaded -= initDelegate;
                renderableSeries.ActualPointMarker.Stroke = Settings.LineColor;
                renderableSeries.ActualPointMarker.StrokeThickness = Settings.LineThickness;
                renderableSeries.ActualPointMarker.Fill = Settings.FillColor;
            };
            renderableSeries.Loaded += initDelegate;
        }

        protected override void InsertPoint(int index, TDataPoint dataPoint, bool notify = true)
        {
            // Like the batch insert, the chart data takes the point before the base call.
            if (index == PointCount)
            {
                // Example: with PointCount at 10, index 10 appends, and index 4 inserts before the
                // existing fifth point.
                dataSeries.Append(dataPoint.X, dataPoint.Y);
            }
            else
            {
                dataSeries.Insert(index, dataPoint.X, dataPoint.Y);
            }

            base.InsertPoint(index, dataPoint, notify);
        }

        /// <summary>
        /// Updates the chart series by the point's X value before the base update runs.
        /// </summary>
        protected override void UpdatePoint(TDataPoint dataPoint)
        {
            dataSeries.Update(dataPoint.X, dataPoint.Y);
            base.UpdatePoint(dataPoint);
        }

        protected override OrderedDataPoint<DateTime, TDataPoint> InsertPoints(int index, System.Collections.Generic.IList<TDataPoint> list, bool notify = true)
        {
            if (index == PointCount)
            {
				// The Select projections are lazy and are enumerated inside the SciChart call.
				dataSeries.Append(list.Select(t => t.X), list.Select(t => t.Y));
            }
            else
            {
				dataSeries.InsertRange(index, list.Select(t => t.X), list.Select(t => t.Y));
            }

            return base.InsertPoints(index, list, notify);
        }

        /// <summary>
        /// A point counts as empty when its chart Y value is NaN.
        /// </summary>
        protected override bool IsEmpty(int pointIndex)
		{
			return double.IsNaN(dataSeries.YValues[pointIndex]);
		}

		public override void Dispose()
		{
			// Detaches the settings handler before the base disposal runs.
			Settings.PropertyChanged -= OnSettingsPropertyChanged;
			base.Dispose();
		}
	}
}
