/*
 * Places a buy or sell marker for one trade execution on a bar series chart and keeps it in step
 * with that series' settings and data. The constructor picks the marker type from the execution
 * side, binds the price format, places and shows or hides the marker, then subscribes to settings
 * changes and to new points. UpdateAnnotationPlacement chooses between the exact execution time
 * and price and positions aligned to the series bars; later updates are marshalled through the UI
 * dispatcher. Dispose must be called to detach both event handlers and clear the binding.
 */
using System;
using System.ComponentModel;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.History.Ohlcv;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using SciChart.Charting.Common.Extensions;
using SciChart.Charting.Visuals.Annotations;
using Property = Jalvivex.Common.Utils.Property;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Executions
{
    public class ExecutionAnnotationViewModel : IAnnotationViewModel, IDisposable
    {
        private readonly IReadonlyExecution execution;
        private readonly BarsSeriesViewModel parentSeries;
        private readonly Level1Quote level1Quote;
        private readonly IDispatcherProvider uiDispatcher;
        /// <summary>
        /// Execution time aligned to the series interval by OhlcvDataUtils.AlignPrintTime; it is
        /// matched exactly against bar times.
        /// </summary>
        private readonly DateTime alignedTime;
        private readonly ExecutionMarkerAnnotation annotation;
        private readonly IBarsSeriesSettings parentSeriesSettings;

        public ExecutionAnnotationViewModel(IReadonlyExecution execution, BarsSeriesViewModel parentSeries, Level1Quote level1Quote, IDispatcherProvider uiDispatcher)
        {
            this.execution = execution;
            this.parentSeries = parentSeries;
            this.level1Quote = level1Quote;
            this.uiDispatcher = uiDispatcher;

            // The cast throws if the series settings are not bar settings.
            parentSeriesSettings = (IBarsSeriesSettings) parentSeries.SeriesSettings;
            alignedTime = OhlcvDataUtils.AlignPrintTime(execution.ExecutionTime, parentSeriesSettings.Interval);
            switch (execution.Side)
            {
                case Side.Buy:
                    annotation = new BuyMarkerAnnotation();
                    break;
                case Side.Sell:
                case Side.SellShort:
                    annotation = new SellMarkerAnnotation();
                    break;
                default:
                    throw new InvalidOperationException("Unknown execution side " + execution.Side);
            }
            annotation.Content = execution;
            // Binds the marker's value format to the series YValueFormatString so prices show in
            // the series' format.
            annotation.SetBinding(ValueFormatPropertyExtension.ValueFormatStringProperty, new System.Windows.Data.Binding(Property.NameOf(() => parentSeries.YValueFormatString)) { Source = parentSeries });
            UpdateAnnotationPlacement();
            UpdateAnnotationVisibility();
            annotation.IsMain = parentSeriesSettings.IsMain;
            parentSeriesSettings.PropertyChanged += OnSeriesSettingsPropertyChanged;
            parentSeries.PointAdded += OnSeriesPointAdded;
        }

        private void OnSeriesPointAdded(ISeriesViewModel<DateTime> sender, IDataPoint<DateTime> point, int index)
        {
            // Index 0 has no preceding point to check, and without price alignment the placement
            // does not depend on series points.
            if (index == 0 || !parentSeriesSettings.AlignExecutionMarkersToBarPrices)
            {
                return;
            }
            // Only when the point just before the added one is the execution's aligned bar is the
            // marker re-placed, reading that bar's prices again.
            var pointIndex = index - 1;
            if (alignedTime != parentSeries.PointCoordinates[pointIndex])
            {
                return;
            }
            uiDispatcher.RunOnDispatcher(UpdateAnnotationPlacement);
        }

        private void UpdateAnnotationPlacement()
        {
            // With both alignments off the marker sits at the exact time and price; with only time
            // alignment it moves to alignedTime at the executed price.
            if (!parentSeriesSettings.AlignExecutionMarkersToBarPrices && !parentSeriesSettings.AlignExecutionMarkersToBarTime)
            {
                SetExactPlacement();
                return;
            }
            if (!parentSeriesSettings.AlignExecutionMarkersToBarPrices)
            {
                annotation.X1 = alignedTime;
                annotation.Y1 = ExecutedPrice;
                return;
            }
            var pointIndex = parentSeries.FindIndex(alignedTime, SearchMode.Exact);
            // No bar starts exactly at alignedTime, so the marker falls back to exact placement.
            if (pointIndex == -1)
            {
                SetExactPlacement();
                return;
            }

            annotation.X1 = parentSeriesSettings.AlignExecutionMarkersToBarTime ? alignedTime : execution.ExecutionTime;
            UpdatePointPriceAlignment(pointIndex);
        }

        private void UpdatePointPriceAlignment(int pointIndex)
        {
            // Line-like styles put the marker on the bar close; candles and bars put a buy marker
            // at the low and a sell or short-sell marker at the high.
            switch (parentSeriesSettings.DisplayStyle)
            {
                case BarsDisplayStyle.Linear:
                case BarsDisplayStyle.Mountain:
                case BarsDisplayStyle.DigitalLine:
                case BarsDisplayStyle.DigitalMountain:
                    annotation.Y1 = parentSeries.GetCloseValue(pointIndex);
                    break;
                case BarsDisplayStyle.Candle:
                case BarsDisplayStyle.Bar:
                    annotation.Y1 = execution.Side == Side.Buy ? (IComparable)parentSeries.GetLowValue(pointIndex) : parentSeries.GetHighValue(pointIndex);
                    break;
                default:
                    throw new InvalidOperationException("Unsupported bars display style " + parentSeriesSettings.DisplayStyle);
            }
        }

        private void UpdateAnnotationVisibility()
        {
            annotation.IsHidden = !parentSeriesSettings.ShowExecutionMarkers;
        }

        private void SetExactPlacement()
        {
            annotation.X1 = execution.ExecutionTime;
            annotation.Y1 = ExecutedPrice;
        }

        /// <summary>
        /// With ShowLotPrice the per-unit price is scaled by the quote's lot size, e.g. 2.5 with
        /// lot size 100 gives 250.
        /// </summary>
        private double ExecutedPrice => parentSeriesSettings.ShowLotPrice ? execution.ExecutedPrice * level1Quote.LotSize : execution.ExecutedPrice;
        

        private void OnSeriesSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Alignment and display style changes re-run placement, ShowExecutionMarkers toggles
            // IsHidden, and IsMain is copied; other properties are ignored.
            if (e.PropertyName == Property.NameOf(() => parentSeriesSettings.AlignExecutionMarkersToBarPrices) || e.PropertyName == Property.NameOf(() => parentSeriesSettings.AlignExecutionMarkersToBarTime))
            {
                uiDispatcher.RunOnDispatcher(UpdateAnnotationPlacement);
            }
            else if (e.PropertyName == Property.NameOf(() => parentSeriesSettings.DisplayStyle))
            {
                uiDispatcher.RunOnDispatcher(UpdateAnnotationPlacement);
            }
            else if (e.PropertyName == Property.NameOf(() => parentSeriesSettings.ShowExecutionMarkers))
            {
                uiDispatcher.RunOnDispatcher(UpdateAnnotationVisibility);
            }
            else if (e.PropertyName == Property.NameOf(() => parentSeriesSettings.IsMain))
            {
            uiDispatcher.RunOnDispatcher(() => annotation.IsMain = parentSeriesSettings.IsMain);
            }
        }

        public IAnnotation Annotation => annotation;

        public void Dispose()
        {
            parentSeriesSettings.PropertyChanged -= OnSeriesSettingsPropertyChanged;
            parentSeries.PointAdded -= OnSeriesPointAdded;
            // The binding set in the constructor is cleared on the dispatcher, after both handlers
            // are detached.
            uiDispatcher.RunOnDispatcher(() => System.Windows.Data.BindingOperations.ClearAllBindings(annotation));
        }
    }
}
