/*
 * An abstract chart series view model that ties series settings to a SciChart renderable series,
 * gets a history data provider from a data manager, and loads a snapshot plus live point updates
 * into a data series. The constructor routes calls through UI and background resolvers, builds the
 * data series and renderer, and subscribes to settings, context and panel changes. Requests to
 * swap the provider are throttled before they reach UpdateDataProvider. Start gets a provider and
 * asks it for decimal places and then data. Snapshot, update and cancel callbacks arrive through
 * the background resolver and drive the loading counter and point events. Derived classes supply
 * the data series, renderer, provider, bounds, empty points and indexer.
 */
namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq.Expressions;
	using System.Reactive;
	using System.Reactive.Concurrency;
	using System.Reactive.Linq;
	using System.Threading;
	using System.Windows;
	using Jalvivex.ClientTerminal.Framework.AutoNotify;
	using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
	using Jalvivex.ClientTerminal.Framework.Wpf.Services;
	using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.CoordinateMgmt;
	using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
	using Jalvivex.Common.Data.Generic;
	using Jalvivex.Common.Data.Generic.Cache;
	using Jalvivex.Common.Data.Generic.Points;
	using Jalvivex.Common.Data.Generic.Provider;
	using Jalvivex.Common.Data.Generic.Provider.Request;
	using Jalvivex.Common.Data.Generic.Subscription;
	using Jalvivex.Common.Utils;
	using SciChart.Charting.Common.Extensions;
	using SciChart.Charting.Model.ChartSeries;
	using SciChart.Charting.Model.DataSeries;
	using SciChart.Charting.Visuals.RenderableSeries;

	[Castle.Core.Interceptor(typeof (AutoNotifyPropertyChangedInterceptor))]
	public abstract partial class AbstractSeriesViewModel<TX, TDataPoint, TSeriesSettings, TDataProviderSettings, TSnapshotBounds>
		: AutoNotifyBaseClass,
			ISeriesViewModel<TX>,
			IAbstractSeriesViewModelUI<TX, TDataPoint>,
			IAbstractSeriesViewModelBg<TX, TDataPoint>
		where TX : IComparable
		where TDataPoint : IDataPoint<TX>
		where TSeriesSettings : class, ISeriesSettings
		where TDataProviderSettings : IDataProviderSettings
		where TSnapshotBounds : SnapshotBounds<TX>
	{
		/// <summary>
		/// Static fields of a generic class exist once per closed type, so these are shared by
		/// every instance with the same type arguments. The list holds hash codes of instances now
		/// inside UpdateDataProvider, so a second call for the same hash code returns at once.
		/// </summary>
		private static readonly object SyncLocker = new object();
		private static readonly List<int> SyncHashcodeList = new List<int>();

		private readonly TSeriesSettings settings;
		private readonly IChartSeriesViewModel chartSeriesViewModel;
		private readonly IDataSeries<TX, double> dataSeries;
		private readonly PanelLayerContext context;
		private readonly IHistoryDataManager dataManager;
		private readonly IDisposable dataProviderUpdateRequestSubscriptionHandle;

		/// <summary>
		/// Produced by ContextResolutionUtil from the two context checkers. Data subscription and
		/// provider callbacks go through backgroundResolver rather than straight to this.
		/// </summary>
		private readonly IAbstractSeriesViewModelUI<TX, TDataPoint> uiResolver;
		private readonly IAbstractSeriesViewModelBg<TX, TDataPoint> backgroundResolver;
		private readonly IDisposable contextResolverHandle;

		private IHistoryDataProvider<TX, TDataPoint, TDataProviderSettings> dataProvider;

		/// <summary>
		/// Kept so the handler can be detached from the panel settings it was attached to when the
		/// context switches PanelSettings, and again on Dispose.
		/// </summary>
		private IPanelSettings oldPanelSettings;
		private PropertyChangeNotifier oldRenderableSeriesIsSelectedNotifier;

		/// <summary>
		/// Starts at -1 so IsLoading is true before any request. IncrementLoadingState steps past 0
		/// on the first request, so loading begins at 1.
		/// </summary>
		private int isLoading = -1;

		private bool started;
		private bool subscribedForUpdates;

		/// <summary>
		/// Replaced by the data series SyncRoot in CreateChartSeriesViewModel; this object is only
		/// used until then.
		/// </summary>
		private object pointSync = new object();

		private int decimalPlaces;
		private string yValueFormatString;
		private string yValueContentMultiFormatString;

		private IDisposable decimalPlacesRequestHandle;
		private TSnapshotBounds lastSnapshotRequest;
		private IDataSubscriptionHandle subscriptionHandle;
		private DataResultType resultType;
		private TX lastCoordinate;

		protected AbstractSeriesViewModel(IContextCheckingInterceptor uiContextChecker, IContextCheckingInterceptor backgroundContextChecker, TSeriesSettings settings,
			PanelLayerContext context, IHistoryDataManager dataManager, int defaultXDecimalPlaces, int defaultYDecimalPlaces)
		{
			// dataManager is not checked here; it is only handed to ChangeDataProvider later.
			if (settings == null)
				throw new ArgumentNullException("settings");
			if (context == null)
				throw new ArgumentNullException("context");

			// Done first so uiResolver and backgroundResolver exist before anything below can call
			// through them.
			contextResolverHandle = ContextResolutionUtil.SetupContextResolution(context.Dispatcher, this,
				uiContextChecker, backgroundContextChecker, out uiResolver, out backgroundResolver);

			this.settings = settings;
			this.context = context;
			this.dataManager = dataManager;

			SetDecimalPlaces(defaultXDecimalPlaces, defaultYDecimalPlaces);
			// This runs abstract GetDataSeries and GetSciChartRenderer from the base constructor,
			// so derived overrides execute before the derived constructor body has set its own
			// fields.
			chartSeriesViewModel = CreateChartSeriesViewModel(out dataSeries);

			oldPanelSettings = context.PanelSettings;

			// Subscribing to the private event through TaskPoolScheduler, then Throttle, turns a
			// burst of RequestDataProviderUpdate calls into one UpdateDataProvider call on a pool
			// thread after 50 ms of quiet. For example, requests at 0, 20 and 40 ms give one call
			// at about 90 ms.
			var throttledUpdateRequests = Observable.FromEventPattern<EventHandler, EventArgs>(h => UpdateDataProviderRequest += h, h => UpdateDataProviderRequest -= h, TaskPoolScheduler.Default)
				.Throttle(TimeSpan.FromMilliseconds(50));

			dataProviderUpdateRequestSubscriptionHandle = throttledUpdateRequests.Subscribe(OnUpdateDataProviderAggregatedRequest);
			settings.PropertyChanged += OnSettingsPropertyChanged;
			context.PropertyChanged += OnContextPropertyChanged;
			// The panel settings handler does nothing, but the subscription is still moved along
			// with PanelSettings and removed on Dispose.
			oldPanelSettings.PropertyChanged += OnPanelSettingsPropertyChanged;
		}

		protected TSeriesSettings Settings
		{
			get { return settings; }
		}

		protected bool IsStarted
		{
			get { return started; }
		}

		private ChartSeriesViewModel CreateChartSeriesViewModel(out IDataSeries<TX, double> dataSeries)
		{
			dataSeries = GetDataSeries();
			dataSeries.SeriesName = Settings.Name;
			// Sharing SyncRoot means code that locks PointSync, such as EnsureCoordinate, uses the
			// same lock as the data series.
			pointSync = dataSeries.SyncRoot;

			IRenderableSeries renderer = GetRenderer();
			return new ChartSeriesViewModel(dataSeries, renderer);
		}

		/// <summary>
		/// Copies the visual settings onto the renderer. It also re-attaches the selection watcher,
		/// so any renderer built through GetRenderer feeds its selection back into the settings.
		/// </summary>
		protected virtual BaseRenderableSeries SetUpSciChartRenderer(BaseRenderableSeries renderableSeries)
		{
			renderableSeries.AntiAliasing = Settings.AntiAliasing;
			renderableSeries.IsVisible = Settings.IsVisible;
			renderableSeries.IsSelected = Settings.IsSelected;
			renderableSeries.Stroke = Settings.LineColor;
			renderableSeries.StrokeThickness = Settings.LineThickness;

			SubscribeForRenderableSeriesSelection(renderableSeries);

			return renderableSeries;
		}

		private void SubscribeForRenderableSeriesSelection(BaseRenderableSeries renderableSeries)
		{
			// Only one notifier is kept; the one from an earlier renderer is disposed before a new
			// one is made.
			if (oldRenderableSeriesIsSelectedNotifier != null)
			{
				oldRenderableSeriesIsSelectedNotifier.Dispose();
				oldRenderableSeriesIsSelectedNotifier = null;
			}

			if (renderableSeries == null)
				return;

			oldRenderableSeriesIsSelectedNotifier = new PropertyChangeNotifier(renderableSeries, BaseRenderableSeries.IsSelectedProperty);
			oldRenderableSeriesIsSelectedNotifier.ValueChanged += OnRenderableSeriesIsSelectedChanged;
		}

		/// <summary>
		/// The second half of the two-way IsSelected link: OnSettingsPropertyChanged pushes
		/// settings to the renderer. The equality test stops the two handlers from echoing the same
		/// value back and forth.
		/// </summary>
		private void OnRenderableSeriesIsSelectedChanged(object sender, PropertyChangeNotifier.ValueChangedEventArgs e)
		{
			if (Settings.IsSelected != (bool) e.NewValue)
				Settings.IsSelected = (bool) e.NewValue;
		}

		protected BaseRenderableSeries GetRenderer()
		{
			return SetUpSciChartRenderer(GetSciChartRenderer());
		}

		private IHistoryDataProvider<TX, TDataPoint, TDataProviderSettings> ChangeDataProvider()
		{
			return ChangeDataProvider(dataManager);
		}

		/// <summary>
		/// Keys are the settings property names as strings. IsMain raises BecameMain only when it
		/// turns true; turning false does nothing.
		/// </summary>
		private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			switch (args.PropertyName)
			{
				case "IsMain":
					if (settings.IsMain)
						OnBecameMain(this);
					break;
				case "AntiAliasing":
					ChartSeriesViewModel.RenderSeries.AntiAliasing = Settings.AntiAliasing;
					break;
				case "IsVisible":
					ChartSeriesViewModel.RenderSeries.IsVisible = Settings.IsVisible;
					break;
				case "IsSelected":
					ChartSeriesViewModel.RenderSeries.IsSelected = Settings.IsSelected;
					break;
				case "LineColor":
					ChartSeriesViewModel.RenderSeries.Stroke = Settings.LineColor;
					break;
				case "LineThickness":
					ChartSeriesViewModel.RenderSeries.StrokeThickness = Settings.LineThickness;
					break;
				case "Name":
					dataSeries.SeriesName = Settings.Name;
					break;
			}
		}

		private void OnPanelSettingsPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
		}

		private void OnContextPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			switch (args.PropertyName)
			{
				case "ChartSettings":
					// A series stays bound to one chart; changing ChartSettings on the context is
					// rejected with an exception.
					throw new NotSupportedException(GetType().Name + " doesn't support moving between charts.");
				case "PanelSettings":
					if (oldPanelSettings != null)
						oldPanelSettings.PropertyChanged -= OnPanelSettingsPropertyChanged;

					oldPanelSettings = context.PanelSettings;
					oldPanelSettings.PropertyChanged += OnPanelSettingsPropertyChanged;
					break;
			}
		}

		/// <summary>
		/// Runs on a pool thread from the throttled stream. The hash-code guard ends early while
		/// another call for this instance is running. The finally block removes the entry on every
		/// exit, including the early returns below.
		/// </summary>
		private void UpdateDataProvider()
		{
			try
			{
				lock (SyncLocker)
				{
					if (SyncHashcodeList.Contains(GetHashCode()))
						return;

					SyncHashcodeList.Add(GetHashCode());
				}

				// Keeps the current provider when the derived class reports it still matches the
				// settings.
				if ((dataProvider != null) && DataProviderIsConsistent(dataProvider))
					return;

				// The old subscription is torn down only once started; before Start there is
				// nothing subscribed to end.
				if ((dataProvider != null) && started)
					DeinitDataProvider();

				SetNewDataProvider(ChangeDataProvider());

				// Resubscribes only when started. Before Start, the new provider is stored and
				// Start then fetches another one anyway.
				if (started)
					backgroundResolver.SubscribeForData();
			}
			finally
			{
				lock (SyncLocker)
					SyncHashcodeList.Remove(GetHashCode());
			}
		}

		private void SetNewDataProvider(IHistoryDataProvider<TX, TDataPoint, TDataProviderSettings> newDataProvider)
		{
			// OnDataProviderChanged fires only on this path; Start assigns dataProvider directly
			// without it.
			IHistoryDataProvider<TX, TDataPoint, TDataProviderSettings> oldDataProvider = dataProvider;
			dataProvider = newDataProvider;

			OnDataProviderChanged(oldDataProvider, newDataProvider);
		}

		protected virtual void OnDataProviderChanged(IHistoryDataProvider<TX, TDataPoint, TDataProviderSettings> oldDataProvider,
			IHistoryDataProvider<TX, TDataPoint, TDataProviderSettings> newDataProvider)
		{
		}

		private void OnUpdateDataProviderAggregatedRequest(EventPattern<EventArgs> e)
		{
			UpdateDataProvider();
		}

		public int PointCount
		{
			get { return dataSeries.Count; }
		}

		public TX LastCoordinate
		{
			get { return lastCoordinate; }
		}

		protected TSnapshotBounds LastSnapshotRequest
		{
			get { return lastSnapshotRequest; }
		}

		public int DecimalPlaces
		{
			get { return decimalPlaces; }
		}

		public string YValueFormatString
		{
			get { return yValueFormatString; }
		}

		public string YValueContentMultiFormatString
		{
			get { return yValueContentMultiFormatString; }
		}

		public bool IsLoading
		{
			// True for both the initial -1 and any positive count of pending snapshot requests.
			get { return isLoading != 0; }
		}

		public event EventHandler StartedLoading;

		protected virtual void RaiseStartedLoading()
		{
			EventUtil.Raise(StartedLoading, this, EventArgs.Empty);
		}

		public event EventHandler StoppedLoading;

		/// <summary>
		/// The success flag is not passed on; listeners get EventArgs.Empty.
		/// </summary>
		protected virtual void RaiseStoppedLoading(bool success)
		{
			EventUtil.Raise(StoppedLoading, this, EventArgs.Empty);
		}

		public int FindIndex(TX xCoord, SearchMode searchMode = SearchMode.Exact)
		{
			return dataSeries.FindIndex(xCoord, searchMode);
		}

		public DataResultType ResultType
		{
			get { return resultType; }
		}

		protected void SetResultType(DataResultType newResultType)
		{
			resultType = newResultType;
			RaisePropertyChanged(() => ResultType);
		}

		/// <summary>
		/// started is set only after SubscribeForData returns, so if that call throws the instance
		/// stays unstarted and Start can be called again.
		/// </summary>
		public virtual void Start()
		{
			if (started)
				throw new InvalidOperationException(GetType().Name + " can't be started multiple times");

			dataProvider = ChangeDataProvider();

			backgroundResolver.SubscribeForData();

			started = true;
		}

		void IAbstractSeriesViewModelBg<TX, TDataPoint>.SubscribeForData()
		{
			SubscribeForDataInternal();
		}

		protected virtual void SubscribeForDataInternal()
		{
			// Decimal places are requested before data, so the format strings can be updated ahead
			// of the snapshot.
			RequestDecimalPlaces();
			RequestData();
		}

		public event SeriesViewModelHandler<TX> BecameMain;

		protected virtual void OnBecameMain(ISeriesViewModel<TX> seriesviewmodel)
		{
			SeriesViewModelHandler<TX> handler = BecameMain;
			if (handler != null)
				handler(seriesviewmodel);
		}

		public event PointIndexHandler<TX, IDataPoint<TX>> PointAdded;

		protected virtual void OnPointAdded(TDataPoint newPoint, int newIndex)
		{
			PointIndexHandler<TX, IDataPoint<TX>> handler = PointAdded;
			if (handler != null)
				handler(this, newPoint, newIndex);
		}

		public event PointIndexHandler<TX, IDataPoint<TX>> PointRemoved;

		protected virtual void OnPointRemoved(IDataPoint<TX> point, int index)
		{
			PointIndexHandler<TX, IDataPoint<TX>> handler = PointRemoved;
			if (handler != null)
				handler(this, point, index);
		}

		public event PointHandler<TX, IDataPoint<TX>> PointUpdated;

		protected virtual void OnPointUpdated(IDataPoint<TX> newPoint)
		{
			PointHandler<TX, IDataPoint<TX>> handler = PointUpdated;
			if (handler != null)
				handler(this, newPoint);
		}

		/// <summary>
		/// Lock object for reading or changing points. SetPointSync lets a caller substitute its
		/// own lock; ResetPointSync goes back to the data series SyncRoot, or a fresh object if
		/// there is no data series.
		/// </summary>
		public object PointSync
		{
			get { return pointSync; }
		}

		public void SetPointSync(object newSync)
		{
			pointSync = newSync;
		}

		public void ResetPointSync()
		{
			if (dataSeries == null)
				pointSync = new object();
			else
				pointSync = dataSeries.SyncRoot;
		}

		public event EventHandler PointsReset;

		protected void OnPointsReset()
		{
			EventHandler handler = PointsReset;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		public event EventHandler SnapshotRequested;

		/// <summary>
		/// The result type is reset and the loading count raised before handlers run, so handlers
		/// already see IsLoading as true.
		/// </summary>
		protected virtual void OnSnapshotRequested()
		{
			SetResultType(DataResultType.Unknown);
			IncrementLoadingState();

			EventHandler handler = SnapshotRequested;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		/// <summary>
		/// Worked counts: the first call takes -1 to 0, then to 1, and raises StartedLoading. A
		/// later call taking 0 to 1 raises it again, while 1 to 2 raises nothing. Only the step to
		/// 1 notifies.
		/// </summary>
		private void IncrementLoadingState()
		{
			int state = Interlocked.Increment(ref isLoading);
			if (state == 0) //-1 + 1
				state = Interlocked.Increment(ref isLoading);

			if (state == 1)
			{
				RaisePropertyChanged("IsLoading");
				RaiseStartedLoading();
			}
		}

		/// <summary>
		/// Called once per finished or cancelled snapshot. Only reaching 0 raises StoppedLoading,
		/// so with two requests pending the first completion (2 to 1) is silent.
		/// </summary>
		private void DecrementLoadingState(bool success)
		{
			int state = Interlocked.Decrement(ref isLoading);
			if (state == 0)
			{
				RaisePropertyChanged("IsLoading");
				RaiseStoppedLoading(success);
			}
		}

		public event EventHandler SnapshotLoaded;

		protected virtual void OnSnapshotLoaded()
		{
			DecrementLoadingState(true);

			EventHandler handler = SnapshotLoaded;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		protected bool SubscribedForUpdates
		{
			get { return subscribedForUpdates; }
		}

		private void RequestDecimalPlaces()
		{
			// The handle is kept so DeinitDataProvider can dispose the request when the provider
			// is replaced or the view model is disposed.
			decimalPlacesRequestHandle = dataProvider.GetDecimalDigits(DecimalPlacesHandler);
		}

		private void DecimalPlacesHandler(IDataProvider<TX> sender, int xDecimalDigits, int yDecimalDigits)
		{
			SetDecimalPlaces(xDecimalDigits, yDecimalDigits);
		}

		/// <summary>
		/// Only the y digits are stored. For example, 2 gives "N2" and "{0:N2}". The three change
		/// notifications let bound views pick up the new formats.
		/// </summary>
		private void SetDecimalPlaces(int xDecimalDigits, int yDecimalDigits)
		{
			decimalPlaces = yDecimalDigits;
			yValueFormatString = "N" + yDecimalDigits;
			yValueContentMultiFormatString = "{0:" + yValueFormatString + "}";

			RaisePropertyChanged("DecimalPlaces");
			RaisePropertyChanged("YValueFormatString");
			RaisePropertyChanged("YValueContentMultiFormatString");
		}

		private void RequestData()
		{
			// Raised before the provider call, so the loading count is already up if the provider
			// answers at once; the later decrement then balances it.
			OnSnapshotRequested();

			TSnapshotBounds snapshotBounds = GetSnapshotBounds();
			lastSnapshotRequest = snapshotBounds;

			// The handle is kept for EndSubscription in DeinitDataProvider. All three callbacks
			// are passed as backgroundResolver members, not this.
			subscriptionHandle = dataProvider.GetDataAndUpdates(snapshotBounds.From, snapshotBounds.To,
				backgroundResolver.RetrieveDataSnapshot,
				backgroundResolver.PointUpdateHandler,
				backgroundResolver.SnapshotRequestCanceled);
		}

		/// <summary>
		/// On success the real data is loaded. Timeout, empty snapshot and error load ten
		/// placeholder points from default(TX), each X produced by Increment from the one before;
		/// if Increment adds one to an int, X runs 0 to 9. Any other result type throws. Loading
		/// ends before subscribedForUpdates is set and the final ResultType is published.
		/// </summary>
		void IAbstractSeriesViewModelBg<TX, TDataPoint>.RetrieveDataSnapshot(IDataResult<TX, TDataPoint> initialData)
		{
			switch (initialData.ResultType)
			{
				case DataResultType.Success:
					FillInDataSnapshot(initialData.Data);
					break;
				case DataResultType.Timeout:
				case DataResultType.EmptySnapshot:
				case DataResultType.Error:
					//создадим фейк в 10 точек
					TDataPoint[] data = new TDataPoint[10];
					TX x = default(TX);
					for (int i = 0; i < data.Length; i++)
					{
						data[i] = CreateEmptyPoint(x);
						x = Increment(x);
					}
					FillInDataSnapshot(data);
					break;
				default:
					throw new InvalidOperationException("Unsupported data provider result type " + initialData.ResultType);
			}

			OnSnapshotLoaded();
			subscribedForUpdates = true;
			SetResultType(initialData.ResultType);
		}

		void IAbstractSeriesViewModelBg<TX, TDataPoint>.SnapshotRequestCanceled()
		{
			// A cancelled snapshot still lowers the loading count, reporting failure, so IsLoading
			// can return to false.
			DecrementLoadingState(false);
		}

		void IAbstractSeriesViewModelBg<TX, TDataPoint>.PointUpdateHandler(IPointUpdateData<TX, TDataPoint> pointData)
		{
			// Point actions other than Added and Updated are ignored here.
			switch (pointData.Action)
			{
				case PointChangeAction.Added:
					AddPoint(pointData.DataPoint);
					break;
				case PointChangeAction.Updated:
					UpdatePoint(pointData.DataPoint);
					break;
			}
		}

		public virtual void OnBeforeClearDataSeries()
		{
			lastCoordinate = default(TX);
		}

		private void AddPointImpl(TDataPoint dataPoint, bool notify = true)
		{
			InsertPoint(PointCount, dataPoint, notify);
		}

		private OrderedDataPoint<TX, TDataPoint> AddPointsImpl(IList<TDataPoint> dataPoints, bool notify = true)
		{
			return InsertPoints(PointCount, dataPoints, notify);
		}

		/// <summary>
		/// The base version does not write to the data series; it sets lastCoordinate only when
		/// appending (index equal to PointCount) and raises PointAdded unless notify is false.
		/// </summary>
		protected virtual void InsertPoint(int index, TDataPoint dataPoint, bool notify = true)
		{
			if (index == PointCount)
				lastCoordinate = dataPoint.X;

			if (notify)
				OnPointAdded(dataPoint, index);
		}

		/// <summary>
		/// An empty list returns null and raises nothing. Otherwise only the last point is
		/// reported, at index + Count - 1; inserting 3 points at index 5 reports the third at index
		/// 7, and that pair is returned.
		/// </summary>
		protected virtual OrderedDataPoint<TX, TDataPoint> InsertPoints(int index, IList<TDataPoint> list, bool notify = true)
		{
			if (list.Count == 0)
				return null;

			TDataPoint notifiable = list[list.Count - 1];

			if (index == PointCount)
				lastCoordinate = notifiable.X;

			index = index + list.Count - 1;

			if (notify)
				OnPointAdded(notifiable, index);

			return new OrderedDataPoint<TX, TDataPoint>(notifiable, index);
		}

		protected virtual void UpdatePoint(TDataPoint dataPoint)
		{
			OnPointUpdated(dataPoint);
		}

		/// <summary>
		/// The point is read through the indexer before removal. After RemoveAt, pointIndex equal
		/// to PointCount means the last point went, so lastCoordinate becomes XMax, or default when
		/// the series is now empty. With 4 points, removing index 3 leaves 3, so XMax is used.
		/// </summary>
		protected virtual void RemovePointAt(int pointIndex)
		{
			TDataPoint point = this[pointIndex];

			dataSeries.RemoveAt(pointIndex);
			if (pointIndex == PointCount)
			{
				if (PointCount == 0)
					lastCoordinate = default(TX);
				else
					lastCoordinate = (TX) (object) dataSeries.XMax;
			}

			OnPointRemoved(point, pointIndex);
		}

		protected virtual void RemovePoint(TDataPoint dataPoint)
		{
			// Lookup needs an exact X match; a missing point throws instead of removing a
			// neighbour.
			int pointIndex = dataSeries.FindIndex(dataPoint.X, SearchMode.Exact);
			if (pointIndex == -1)
				throw new InvalidOperationException("Data point " + dataPoint + " was not found in data series");

			RemovePointAt(pointIndex);
		}

		public IChartSeriesViewModel ChartSeriesViewModel
		{
			get { return chartSeriesViewModel; }
		}

		protected IHistoryDataProvider<TX, TDataPoint, TDataProviderSettings> InternalDataProvider
		{
			get { return dataProvider; }
		}

		public IDataProvider<TX> DataProvider
		{
			get { return dataProvider; }
		}


		public ISeriesSettings SeriesSettings
		{
			get { return settings; }
		}

		public PanelLayerContext Context
		{
			get { return context; }
		}

		/// <summary>
		/// Private; its only subscriber is the throttled observable built in the constructor, and
		/// RequestDataProviderUpdate is the way to raise it.
		/// </summary>
		private event EventHandler UpdateDataProviderRequest;

		protected virtual void RequestDataProviderUpdate()
		{
			EventHandler handler = UpdateDataProviderRequest;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		protected abstract IDataSeries<TX, double> GetDataSeries();
		protected abstract BaseRenderableSeries GetSciChartRenderer();
		/// <summary>
		/// UpdateDataProvider calls DataProviderIsConsistent first and calls ChangeDataProvider
		/// only when it returns false or no provider exists.
		/// </summary>
		protected abstract IHistoryDataProvider<TX, TDataPoint, TDataProviderSettings> ChangeDataProvider(IHistoryDataManager dataManager);
		protected abstract bool DataProviderIsConsistent(IHistoryDataProvider<TX, TDataPoint, TDataProviderSettings> dataProvider);
		protected abstract TSnapshotBounds GetSnapshotBounds();
		protected abstract bool ShouldSubscribeForUpdates();
		protected abstract TDataPoint CreateEmptyPoint(TX x);
		protected abstract TX Increment(TX x);
		protected abstract bool IsEmpty(int pointIndex);
		protected abstract TDataPoint this[int pointIndex] { get; }

		/// <summary>
		/// Each handle is nulled after release, so repeat calls do nothing beyond clearing
		/// subscribedForUpdates.
		/// </summary>
		protected virtual void DeinitDataProvider()
		{
			subscribedForUpdates = false;

			if (subscriptionHandle != null)
			{
				subscriptionHandle.EndSubscription();
				subscriptionHandle = null;
			}

			if (decimalPlacesRequestHandle != null)
			{
				decimalPlacesRequestHandle.Dispose();
				decimalPlacesRequestHandle = null;
			}
		}

		/// <summary>
		/// Detaches the resolvers, the throttled stream and every handler attached in the
		/// constructor or by the context, then releases the provider subscription.
		/// </summary>
		public virtual void Dispose()
		{
			contextResolverHandle.Dispose();
			dataProviderUpdateRequestSubscriptionHandle.Dispose();
			settings.PropertyChanged -= OnSettingsPropertyChanged;
			context.PropertyChanged -= OnContextPropertyChanged;
			oldPanelSettings.PropertyChanged -= OnPanelSettingsPropertyChanged;
			oldRenderableSeriesIsSelectedNotifier.Dispose();
			oldPanelSettings = null;
			DeinitDataProvider();
		}

		/// <summary>
		/// Under the point lock, returns false if pointIndex is past the end or the X there already
		/// equals coordinate. Otherwise it inserts an empty point at pointIndex without raising
		/// PointAdded and returns true.
		/// </summary>
		public bool EnsureCoordinate(TX coordinate, int pointIndex)
		{
			lock (pointSync)
			{
				if (PointCount <= pointIndex)
					return false;

				if (dataSeries.XValues[pointIndex].Equals(coordinate))
					return false;

				InsertPoint(pointIndex, CreateEmptyPoint(coordinate), false);
			}

			return true;
		}

		/// <summary>
		/// The reverse of EnsureCoordinate: removes the point only if its X equals coordinate and
		/// the derived class reports it empty. Unlike EnsureCoordinate, the removal raises
		/// PointRemoved.
		/// </summary>
		public bool UnensureCoordinate(TX coordinate, int pointIndex)
		{
			lock (pointSync)
			{
				if (PointCount <= pointIndex)
					return false;

				TX existing = PointCoordinates[pointIndex];
				if (!existing.Equals(coordinate))
					return false;

				if (!IsEmpty(pointIndex))
					return false;

				RemovePointAt(pointIndex);
			}

			return true;
		}

		public event EventHandler<BeforePointAddedEventArgs<TX>> BeforePointAdded;

		protected virtual void RaiseBeforePointAdded(BeforePointAddedEventArgs<TX> e)
		{
			EventUtil.Raise(BeforePointAdded, this, e);
		}

		public event EventHandler<BeforePointsAddedEventArgs<TX>> BeforePointsAdded;

		protected virtual void RaiseBeforePointsAdded(BeforePointsAddedEventArgs<TX> e)
		{
			EventUtil.Raise(BeforePointsAdded, this, e);
		}

		/// <summary>
		/// Returns the data series XValues list itself; index it under PointSync like the other
		/// point methods.
		/// </summary>
		public IList<TX> PointCoordinates
		{
			get { return dataSeries.XValues; }
		}
	}
}
