/*
 * UI-side operations of the whole chart view model. They cover rebuilding, inserting and removing
 * panels by position, overview and zoom updates, and handlers for events raised by chart panel
 * view models. They also move the shared X visible range by index or by date. The panel-list
 * members and the two change handlers carry no dispatcher attribute.
 */
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Models
{
    public interface ISciChartViewModelUI
    {
        /// <summary>
        /// settingsLoad defaults to false, so ordinary callers can omit it.
        /// </summary>
        void RebuildPanelList(bool settingsLoad = false);

        void InsertPanel(int panelPosition, Settings.PanelSettings panelSettings);

        void RemovePanel(int panelPosition);

        [IsAsync] void IsOverviewShownUpdated();

        [AsyncWhenRequired]
        void UpdateOverviewPanel();

        [IsAsync]
        void AutoZoom();

        [AsyncWhenRequired]
        void OnChartPanelViewModelSeriesSnapshotLoaded(object sender, SeriesArgs e);

        [AsyncWhenRequired]
        void OnChartPanelViewModelSeriesRemoved(ChartControlSciChart.Series.ISeriesViewModel<System.DateTime> seriesViewModel);

        [AsyncWhenRequired]
        void OnChartPanelViewModelSeriesBecameMain(ChartPanelViewModel sender, ChartControlSciChart.Series.ISeriesViewModel seriesViewModel, int seriesIndex);

        [IsAsync]
        void OnZoomUpdateRequest(System.Reactive.EventPattern<System.EventArgs> e);

        void PanelsOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args);

        void OnSettingsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e);

        [IsAsync]
        void OnChartPanelViewModelStartedLoading(object sender, System.EventArgs e);

        [IsAsync]
        void OnChartPanelViewModelStoppedLoading(object sender, System.EventArgs e);

        /// <summary>
        /// notify defaults to true when the caller leaves it out.
        /// </summary>
        [IsAsync]
        void SetSharedXVisibleRangeInternal(SciChart.Data.Model.IRange newRange, bool notify = true);

        /// <summary>
        /// MoveIndexRange takes an IndexRange with an int delta, and MoveDateRange takes a
        /// DateRange with a TimeSpan delta.
        /// </summary>
        [IsAsync]
        void MoveIndexRange(SciChart.Data.Model.IndexRange indexRange, int indexDelta);

        [IsAsync]
        void MoveDateRange(SciChart.Data.Model.DateRange dateRange, System.TimeSpan dateDelta);
    }
}
