/*
 * Declares the contract for editing a chart's structure. It exposes a ticker count and two
 * read-only lists of selectable sources, one for OHLC and one for single values. It raises events
 * when those lists change, or when a series' ticker, parent or params change. It also offers moves
 * and deletes for series, annotations and panels.
 */
using System;
using System.Collections.ObjectModel;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using NLog;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart;
using System.Windows.Markup;

namespace Jalvivex.ClientTerminal.Part.ChartStructureControl.Items
{
    /// <summary>
    /// All three per-series change events use this shape and pass in the series settings that
    /// changed.
    /// </summary>
    public delegate void SeriesSettingsPropertyChangedHandler(ISeriesSettings settings);

    public interface IChartSettingsManager
    {
        int TickerCount { get; }

        /// <summary>
        /// ReadOnlyCollection lets callers read these lists but not add to them or remove from them
        /// through the wrapper.
        /// </summary>
        ReadOnlyCollection<SeriesSettingsTitleViewModel> AvailableOhlcSources { get; }
        ReadOnlyCollection<SeriesSettingsTitleViewModel> AvailableSingleSources { get; }

        event Action AvailableSourcesChanged;
        event SeriesSettingsPropertyChangedHandler TickerChanged;
        event SeriesSettingsPropertyChangedHandler ParentChanged;
        event SeriesSettingsPropertyChangedHandler ParamsChanged;

        /// <summary>
        /// The before flag picks which side of target the moved item lands on.
        /// </summary>
        void MoveAnnotationToAnnotation(AnnotationSettingsViewModel annotation, AnnotationSettingsViewModel target, bool before);
        void MoveSeriesToSeries(SeriesSettingsViewModel series, SeriesSettingsViewModel target, bool before);
        void MoveSeriesToNewPanel(SeriesSettingsViewModel series);
        void DeleteSeries(SeriesSettingsViewModel series);
        void DeleteAnnotation(AnnotationSettingsViewModel annotation);
        void MovePanelToPanel(PanelSettingsViewModel panel, PanelSettingsViewModel target, bool before);
    }
}
