// Stand-in for SciChart, which no registry serves: written from this repository's calls only.
// The data series really hold the points that view models append, insert, update, remove and read;
// drawing does nothing.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SciChart.Charting.Common.Extensions;
using SciChart.Charting.Visuals.RenderableSeries;

namespace SciChart.Charting.Model.DataSeries
{
    /// <summary>
    /// Keeps X values and Y values in parallel lists that change only under SyncRoot, with open,
    /// high and low as three more parallel lists for bar series; each series type reports which
    /// kind it is.
    /// </summary>
    public enum DataSeriesType { Xy, Ohlc }

    public interface IPointMetadata { }

    public interface IDataSeries
    {
        string SeriesName { get; set; }
        object SyncRoot { get; }
        int Count { get; }
        IComparable XMax { get; }
        IComparable LatestYValue { get; }
        DataSeriesType DataSeriesType { get; }
        bool HasMetadata { get; }
        IList<IPointMetadata> Metadata { get; }
        void RemoveAt(int index);
        void Clear();
    }

    public interface IDataSeries<TX, TY> : IDataSeries where TX : IComparable where TY : IComparable
    {
        IList<TX> XValues { get; }
        IList<TY> YValues { get; }
        int FindIndex(TX x, SearchMode searchMode = SearchMode.Exact);
    }

    /// <summary>X values and Y values kept side by side; every change locks SyncRoot.</summary>
    public abstract class DataSeries<TX, TY> : IDataSeries<TX, TY> where TX : IComparable where TY : IComparable
    {
        private readonly List<TX> xValues = new List<TX>();
        private readonly List<TY> yValues = new List<TY>();

        public string SeriesName { get; set; }
        public object SyncRoot { get; } = new object();
        public IList<TX> XValues => xValues;
        public IList<TY> YValues => yValues;
        public int Count => xValues.Count;
        public IComparable XMax => Count == 0 ? null : xValues.Max();
        public IComparable LatestYValue => Count == 0 ? null : yValues[Count - 1];
        public abstract DataSeriesType DataSeriesType { get; }
        /// <summary>
        /// Never assigned, so HasMetadata is always false here, whereas SciChart's series can carry
        /// point metadata.
        /// </summary>
        public IList<IPointMetadata> Metadata { get; }
        public bool HasMetadata => Metadata != null;

        /// <summary>Index of the point with this X, or -1.</summary>
        public int FindIndex(TX x, SearchMode searchMode = SearchMode.Exact)
        {
            // searchMode is ignored, so only an exact X match is found, unlike SciChart, which can
            // also give the nearest, rounded-down or rounded-up point.
            lock (SyncRoot)
                return xValues.FindIndex(v => v.CompareTo(x) == 0);
        }

        public void RemoveAt(int index) { lock (SyncRoot) RemoveAtCore(index); }

        public void Clear() { lock (SyncRoot) ClearCore(); }

        protected virtual void RemoveAtCore(int index) { xValues.RemoveAt(index); yValues.RemoveAt(index); }

        protected virtual void ClearCore() { xValues.Clear(); yValues.Clear(); }

        protected void InsertRangeCore(int index, IEnumerable<TX> x, IEnumerable<TY> y)
        {
            var xs = x.ToList();
            var ys = y.ToList();
            if (xs.Count != ys.Count)
                throw new InvalidOperationException("X and Y value counts differ");
            xValues.InsertRange(index, xs);
            yValues.InsertRange(index, ys);
        }
    }

    public class XyDataSeries<TX, TY> : DataSeries<TX, TY> where TX : IComparable where TY : IComparable
    {
        public override DataSeriesType DataSeriesType => DataSeriesType.Xy;

        public void Append(IEnumerable<TX> x, IEnumerable<TY> y) { lock (SyncRoot) InsertRangeCore(Count, x, y); }

        public void InsertRange(int index, IEnumerable<TX> x, IEnumerable<TY> y) { lock (SyncRoot) InsertRangeCore(index, x, y); }

        public void Append(TX x, TY y) => Insert(Count, x, y);

        public void Insert(int index, TX x, TY y) { lock (SyncRoot) InsertRangeCore(index, new[] { x }, new[] { y }); }

        /// <summary>Overwrites the Y value at X; a point that is not there is left alone.</summary>
        public void Update(TX x, TY y)
        {
            lock (SyncRoot)
            {
                int i = FindIndex(x);
                if (i >= 0)
                    YValues[i] = y;
            }
        }
    }

    /// <summary>Open, high and low beside X; the close values are the Y values.</summary>
    public class OhlcDataSeries<TX, TY> : DataSeries<TX, TY> where TX : IComparable where TY : IComparable
    {
        private readonly List<TY> open = new List<TY>(), high = new List<TY>(), low = new List<TY>();

        public override DataSeriesType DataSeriesType => DataSeriesType.Ohlc;
        public IList<TY> OpenValues => open;
        public IList<TY> HighValues => high;
        public IList<TY> LowValues => low;
        public IList<TY> CloseValues => YValues;

        public void Append(TX x, TY o, TY h, TY l, TY c) => Insert(Count, x, o, h, l, c);

        public void Append(IEnumerable<TX> x, IEnumerable<TY> o, IEnumerable<TY> h, IEnumerable<TY> l, IEnumerable<TY> c)
        {
            lock (SyncRoot) InsertRangeCore(Count, x, o, h, l, c);
        }

        public void Insert(int index, TX x, TY o, TY h, TY l, TY c)
        {
            lock (SyncRoot) InsertRangeCore(index, new[] { x }, new[] { o }, new[] { h }, new[] { l }, new[] { c });
        }

        public void InsertRange(int index, IEnumerable<TX> x, IEnumerable<TY> o, IEnumerable<TY> h, IEnumerable<TY> l, IEnumerable<TY> c)
        {
            lock (SyncRoot) InsertRangeCore(index, x, o, h, l, c);
        }

        /// <summary>Overwrites the bar at X; a bar that is not there is left alone.</summary>
        public void Update(TX x, TY o, TY h, TY l, TY c)
        {
            lock (SyncRoot)
            {
                int i = FindIndex(x);
                if (i < 0)
                    return;
                open[i] = o; high[i] = h; low[i] = l; YValues[i] = c;
            }
        }

        private void InsertRangeCore(int index, IEnumerable<TX> x, IEnumerable<TY> o, IEnumerable<TY> h, IEnumerable<TY> l, IEnumerable<TY> c)
        {
            var xs = x.ToList();
            List<TY> os = o.ToList(), hs = h.ToList(), ls = l.ToList(), cs = c.ToList();
            if (os.Count != xs.Count || hs.Count != xs.Count || ls.Count != xs.Count)
                throw new InvalidOperationException("Open, high, low and close counts differ");
            InsertRangeCore(index, xs, cs);
            open.InsertRange(index, os); high.InsertRange(index, hs); low.InsertRange(index, ls);
        }

        protected override void RemoveAtCore(int index)
        {
            base.RemoveAtCore(index);
            open.RemoveAt(index); high.RemoveAt(index); low.RemoveAt(index);
        }

        protected override void ClearCore() { base.ClearCore(); open.Clear(); high.Clear(); low.Clear(); }
    }
}

namespace SciChart.Charting.Model.ChartSeries
{
    using SciChart.Charting.Model.DataSeries;

    public interface IChartSeriesViewModel : INotifyPropertyChanged
    {
        IDataSeries DataSeries { get; }
        IRenderableSeries RenderSeries { get; set; }
    }

    /// <summary>Pairs a data series with its renderer, which is handed the data series.</summary>
    public class ChartSeriesViewModel : IChartSeriesViewModel
    {
        private IRenderableSeries renderSeries;

        public ChartSeriesViewModel(IDataSeries dataSeries, IRenderableSeries renderSeries)
        {
            DataSeries = dataSeries;
            RenderSeries = renderSeries;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IDataSeries DataSeries { get; }

        public IRenderableSeries RenderSeries
        {
            get => renderSeries;
            set
            {
                renderSeries = value;
                if (value != null)
                    value.DataSeries = DataSeries;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RenderSeries)));
            }
        }
    }
}
