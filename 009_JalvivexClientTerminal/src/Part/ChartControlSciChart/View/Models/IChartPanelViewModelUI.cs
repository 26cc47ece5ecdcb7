/*
 * UI-side operations of a chart panel view model. They cover rebuilding its series, editing series
 * by index, swapping the series settings collection, and handlers for series, settings and point
 * events. Some members carry the IsAsync or AsyncWhenRequired dispatcher attributes and the rest
 * carry none. The last two members unsubscribe a DirectX surface and subscribe a surface for a
 * given render quality.
 */
using System.Collections.ObjectModel;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reactive;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Models
{
    // ReSharper disable InconsistentNaming
    public interface IChartPanelViewModelUI
    {
        void RebuildSeriesViewModels();

        void InsertSeries(int seriesIndex, ISeriesSettings seriesSettings);

        void RemoveSeries(int seriesIndex);

        [IsAsync]
        void InsertDayFrameAtIndex(int newIndex);

        /// <summary>
        /// Replaces the whole series settings collection, whereas InsertSeries and RemoveSeries
        /// change one entry at a given index.
        /// </summary>
        void SetSeriesSettingsCollection(ObservableCollection<ISeriesSettings> newCollection);

        [IsAsync]
        void OnSeriesBecameMain(ISeriesViewModel<System.DateTime> seriesViewModel);

        void OnSeriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs args);

        [IsAsync]
        void OnSeriesPropertyChanged(object sender, PropertyChangedEventArgs e);
        
        [IsAsync]
        void OnSeriesSnapshotLoaded(object sender, System.EventArgs e);


        [IsAsync]
        void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e);

        [IsAsync]
        void OnPointsRemovedNotification(EventPattern<System.EventArgs> e);

        [AsyncWhenRequired]
        void OnSeriesPointsReset(object sender, System.EventArgs e);
        
        void UnsubscribeDirectXSurface();
        void SubscribeSurface(RenderQuality renderQuality);
    }
}
