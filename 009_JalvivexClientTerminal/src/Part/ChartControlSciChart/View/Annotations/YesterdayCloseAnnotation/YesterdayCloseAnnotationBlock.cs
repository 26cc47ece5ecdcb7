/*
 * Draws one horizontal line at the previous close price for the chart's ticker while that setting
 * is on and the panel has a main series. Series and chart-setting changes clear the line and
 * request the price asynchronously; the reply continues on a task and reaches the UI side through
 * uiResolver. A request counter drops replies that belong to superseded requests, and lotSize
 * scales the drawn price.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Jalvivex.ClientApi.Data.YesterdayClose;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Block;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.YesterdayCloseAnnotation
{
	public class YesterdayCloseAnnotationBlock : ZIndexMaintainingAnnotationBlock, IYesterdayCloseAnnotationBlockBg, IYesterdayCloseAnnotationBlockUi, IDisposable
	{
		private readonly IYesterdayClosePriceService closePriceService;
		private readonly PanelLayerContext context;
		private readonly IDisposable contextResolverHandle;
		private readonly IDispatcherProvider uiDispatcher;
		private readonly IYesterdayCloseAnnotationBlockUi uiResolver;
		private readonly IYesterdayCloseAnnotationBlockBg backgroundResolver;

		/// <summary>
		/// The single line currently shown, or null after a clear; lot size changes are applied
		/// only to it.
		/// </summary>
		private YesterdayCloseAnnotationViewModel closePriceAnnotation;
		private double lotSize;
		/// <summary>
		/// Bumped for each price request. Example: requests 1 for ticker A and 2 for ticker B; if
		/// A's reply arrives last, 1 differs from 2 and it is dropped.
		/// </summary>
		private volatile int closePriceRequest;

		public YesterdayCloseAnnotationBlock(
			IDispatcherProvider uiDispatcher,
			IYesterdayClosePriceService closePriceService,
			int zIndex,
			PanelLayerContext context) : base(zIndex)
		{
			contextResolverHandle = ContextResolutionUtil.SetupContextResolution<
				YesterdayCloseAnnotationBlock,
				IYesterdayCloseAnnotationBlockUi,
				IYesterdayCloseAnnotationBlockBg>(uiDispatcher, this, out uiResolver, out backgroundResolver);

			this.uiDispatcher = uiDispatcher;
			this.closePriceService = closePriceService;
			this.context = context;

			// Runs after resolver setup because it reaches uiResolver.
			Update();

			context.PanelSettings.Series.CollectionChanged += OnSeriesCollectionChanged;
			context.ChartSettings.PropertyChanged += OnChartSettingsPropertyChanged;
		}

		public void Dispose() {
			// Only the two settings handlers are detached; a pending price request can still
			// reply.
			context.PanelSettings.Series.CollectionChanged -= OnSeriesCollectionChanged;
			context.ChartSettings.PropertyChanged -= OnChartSettingsPropertyChanged;
		}

		public static YesterdayCloseAnnotationBlock Create(
			IDispatcherProvider uiDispatcher,
			PanelLayerContext context,
			int zIndex)
		{
			var dep = new Dictionary<string, object>
			{
				{ "zIndex", zIndex },
				{ "context", context }
			};
			return ContextCheckingProxyCreatorWithDependencyResolution.Instance.Create<
				YesterdayCloseAnnotationBlock,
				IYesterdayCloseAnnotationBlockUi,
				IYesterdayCloseAnnotationBlockBg>(uiDispatcher, dep);
		}

		#region lot size calcs

		public double LotSize
		{
			get { return lotSize; }
			set
			{
				lotSize = value;
				// Routed to the UI side, where the shown line, if any, is redrawn.
				uiResolver.UpdateAnnotationLotSize();
			}
		}

		#endregion

		#region events

		private void OnSeriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			Update();
		}
		private void OnChartSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Same gating as Update, but only a ticker or segment change reloads the line; when
			// hidden or without a main series it does nothing.
			if ((e.PropertyName == "Ticker") || (e.PropertyName == "SegmentId"))
			{
				if (context.ChartSettings.IsYesterdayCloseAnnotationVisible)
				{
					if (context.PanelSettings.Series.Any(x => x.IsMain))
					{
						TickerOrSegmentUpdate();
						return;
					}
				}
			}
			if (e.PropertyName == "IsYesterdayCloseAnnotationVisible")
			{
				Update();
			}
		}

		#endregion

		#region update

		private void TickerOrSegmentUpdate()
		{
			var ticker = context.ChartSettings.Ticker;
			// An empty ticker returns before the clear, so the current line stays; SegmentId is
			// not used for the request.
			if (string.IsNullOrEmpty(ticker))
			{
				return;
			}

			uiResolver.ClearAnnotations();
			// The number is taken on this thread and compared on the UI side when the reply comes
			// back.
			var request = ++closePriceRequest;

			// If the request task faults, task.Result throws inside the continuation and
			// OnClosePriceArrived is not called.
			closePriceService.RequestYesterdayClosePriceAsync(ticker).ContinueWith(task => OnClosePriceArrived(task.Result, request));
		}

		/// <summary>Check chart settings.</summary>
		private void Update()
		{
			if (context.ChartSettings.IsYesterdayCloseAnnotationVisible)
			{
				if (context.PanelSettings.Series.Any(x => x.IsMain))
				{
					TickerOrSegmentUpdate();
					return;
				}
			}

			uiResolver.ClearAnnotations();
		}

		#endregion

		#region UI-thread methods

		/// <summary>
		/// Runs on the continuation, so visibility is checked again; a null price adds no line.
		/// </summary>
		private void OnClosePriceArrived(double? yesterdayClosePrice, int request)
		{
			if (context.ChartSettings.IsYesterdayCloseAnnotationVisible)
			{
				if (yesterdayClosePrice != null)
				{
					// A reply to an earlier request, for this or a previous ticker, is dropped on the UI
					// thread, where it is checked against the latest request.
					uiResolver.AddAnnotation(yesterdayClosePrice.Value, request);
				}
			}
		}

		void IYesterdayCloseAnnotationBlockUi.UpdateAnnotationLotSize()
		{
			// No line shown means nothing to redraw; a line added later takes lotSize when it is
			// created.
			if (closePriceAnnotation != null)
			{
				closePriceAnnotation.UpdateLotSize(lotSize);
			}				
		}
		void IYesterdayCloseAnnotationBlockUi.AddAnnotation(double closePrice, int request)
		{
			if (request != closePriceRequest)
				return;
			// The reference is replaced without removing an earlier item, which relies on the
			// clear done before each request.
			closePriceAnnotation = new YesterdayCloseAnnotationViewModel(closePrice, lotSize);
			ItemCollection.Add(closePriceAnnotation);
		}
		void IYesterdayCloseAnnotationBlockUi.ClearAnnotations()
		{
			ItemCollection.Clear();
			// Dropping the reference stops lot size updates from reaching the removed line.
			closePriceAnnotation = null;
		}

		#endregion
	}
}
