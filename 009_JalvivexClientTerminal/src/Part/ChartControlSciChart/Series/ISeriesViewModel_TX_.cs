using System;
using System.ComponentModel;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Data.Generic.Provider.Request;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.CoordinateMgmt;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using SciChart.Charting.Common.Extensions;
using SciChart.Charting.Model.ChartSeries;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series
{
    /// <summary>
    /// Point callbacks. The index is the point's position in the series when the event is raised.
    /// </summary>
    public delegate void PointHandler<TX, in TDataPoint>(ISeriesViewModel<TX> sender, TDataPoint point)
        where TX : IComparable
        where TDataPoint : IDataPoint<TX>;

    public delegate void PointIndexHandler<TX, in TDataPoint>(ISeriesViewModel<TX> sender, TDataPoint point, int index)
        where TX : IComparable
        where TDataPoint : IDataPoint<TX>;

    public delegate void SeriesViewModelHandler<TX>(ISeriesViewModel<TX> seriesViewModel) where TX : IComparable;

    /// <summary>
    /// A chart series that loads data through DataProvider and keeps its point coordinates in step
    /// with the other series.
    /// </summary>
    public interface ISeriesViewModel<TX> : IDisposable, INotifyPropertyChanged, IManageablePointCollection<TX>
        where TX : IComparable
    {
        IChartSeriesViewModel ChartSeriesViewModel { get; }

        IDataProvider<TX> DataProvider { get; }

        ISeriesSettings SeriesSettings { get; }

        /// <summary>
        /// Data loading context for the series. It contains some settings and information about environment
        /// </summary>
        PanelLayerContext Context { get; }

        /// <summary>
        /// Decimal places used when series points are formatted as strings
        /// </summary>
        int DecimalPlaces { get; }
        /// <summary>
        /// Format strings built from DecimalPlaces for showing Y values.
        /// </summary>
        string YValueFormatString { get; }

        string YValueContentMultiFormatString { get; }

        /// <summary>
        /// Gets whether the dataseries is currently busy downloading
        /// </summary>
        bool IsLoading { get; }


        /// <summary>
        /// Come in pairs around each time IsLoading is true.
        /// </summary>
        event EventHandler StartedLoading;
        event EventHandler StoppedLoading;

        /// <summary>
        /// Read the point list under PointSync when the series may be changing on another thread.
        /// </summary>
        int PointCount { get; }

        TX LastCoordinate { get; }

        /// <summary>
        /// Returns a negative value when no point matches under the search mode. Exact needs an
        /// equal coordinate.
        /// </summary>
        int FindIndex(TX xCoord, SearchMode searchMode = SearchMode.Exact);

        /// <summary>
        /// Type of response provided by data provider
        /// </summary>
        DataResultType ResultType { get; }

        /// <summary>
        /// Fired when series becomes main
        /// </summary>
        event SeriesViewModelHandler<TX> BecameMain;

        /// <summary>
        /// Fires when new point is created on the operational thread
        /// </summary>
        event PointIndexHandler<TX, IDataPoint<TX>> PointAdded;

        /// <summary>
        /// Fires when point is removed from the dataseries
        /// </summary>
        event PointIndexHandler<TX, IDataPoint<TX>> PointRemoved;

        /// <summary>
        /// Fires when data series point is updated
        /// </summary>
        event PointHandler<TX, IDataPoint<TX>> PointUpdated;

        /// <summary>
        /// Begins loading: a snapshot is requested first, and then updates follow.
        /// </summary>
        void Start();

        /// <summary>
        /// Fires when series data snapshot is requested 
        /// </summary>
        event EventHandler SnapshotRequested;

        /// <summary>
        /// Fires when series snapshot was fully loaded
        /// </summary>
        event EventHandler SnapshotLoaded;
    }
}
