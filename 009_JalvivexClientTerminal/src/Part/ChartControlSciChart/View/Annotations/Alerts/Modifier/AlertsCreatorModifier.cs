/*
 * Adds a chart modifier that draws a horizontal line across the modifier surface at the pointer's
 * height, with an AlertsChartCreatorView at its right end. On each master mouse move it
 * repositions both and reads the Y value under the pointer from the axis into the view model's
 * TriggeredValue. It then compares that value with the latest value of the first OHLC series to
 * set IsBlue. IsEnabledAt allows the modifier only on a surface with at most one Y axis, at points
 * within that axis's bounds or while the pointer is over the creator view. The Ticker dependency
 * property is copied into the same view model, so alerts created from the view carry the chart's
 * ticker.
 */
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.Alerts.Storage;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Model.DataSeries.XyData;
using SciChart.Charting.Numerics.CoordinateCalculators;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Utility;
using SciChart.Core.Utility.Mouse;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Alerts.Modifier
{
    public class AlertsCreatorModifier : TooltipModifierBase
    {
        private Line _horizLine;
        private ObservableCollection<AxisInfo> _axisInfo = new ObservableCollection<AxisInfo>();
        /// <summary>
        /// One view is created with the modifier and reused. ClearAll only removes it from the
        /// surface, so its view model and Ticker are kept between hovers.
        /// </summary>
        private AlertsChartCreatorView _creatorView;
        private AxisInfo _yAxisInfo;
        public ObservableCollection<IChartSeriesViewModel> ChartSeries
        {
            get => (ObservableCollection<IChartSeriesViewModel>)GetValue(ChartSeriesProperty);
            set => SetValue(ChartSeriesProperty, value);
        }
        public static readonly DependencyProperty ChartSeriesProperty =
            DependencyProperty.Register("ChartSeries", typeof(ObservableCollection<IChartSeriesViewModel>), typeof(AlertsCreatorModifier),
                new PropertyMetadata(null));

        /// <summary>
        /// Copies each new Ticker value into the creator view model. _creatorView is assigned in
        /// the constructor, so it already exists when this callback runs.
        /// </summary>
        private static void TickerChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is AlertsCreatorModifier alertsCreatorModifier))
            {
                return;
            }

            alertsCreatorModifier._creatorView.ViewModel.Ticker = e.NewValue as string;
        }

        public string Ticker
        {
            get => (string)GetValue(TickerProperty);
            set => SetValue(TickerProperty, value);
        }
        public static readonly DependencyProperty TickerProperty =
            DependencyProperty.Register("Ticker", typeof(string), typeof(AlertsCreatorModifier), new PropertyMetadata(TickerChangedCallback));


        #region Dependency Properties

        /// <summary>
        /// Identifies the AxisLabelTemplate dependency property
        /// </summary>
        public static readonly DependencyProperty AxisLabelTemplateProperty = DependencyProperty.RegisterAttached("AxisLabelTemplate", typeof(DataTemplate), typeof(AlertsCreatorModifier), new PropertyMetadata(null));

        /// <summary>
        /// Sets the AxisLabelTemplate dependency property
        /// </summary>
        public static void SetAxisLabelTemplate(DependencyObject axis, DataTemplate value)
        {
            axis.SetValue(AxisLabelTemplateProperty, value);
        }

        /// <summary>
        /// Gets the AxisLabelTemplate dependency property
        /// </summary>
        public static DataTemplate GetAxisLabelTemplate(DependencyObject axis)
        {
            return (DataTemplate)axis.GetValue(AxisLabelTemplateProperty);
        }

        /// <summary>
        /// Identifies the AxisLabelContainerStyle dependency property
        /// </summary>
        public static readonly DependencyProperty AxisLabelContainerStyleProperty = DependencyProperty.RegisterAttached("AxisLabelContainerStyle", typeof(Style), typeof(AlertsCreatorModifier), new PropertyMetadata(null));

        /// <summary>
        /// Sets the AxisLabelContainerStyle dependency property
        /// </summary>
        public static void SetAxisLabelContainerStyle(DependencyObject axis, Style value)
        {
            axis.SetValue(AxisLabelContainerStyleProperty, value);
        }

        /// <summary>
        /// Gets the AxisLabelContainerStyle dependency property
        /// </summary>
        public static Style GetAxisLabelContainerStyle(DependencyObject axis)
        {
            return (Style)axis.GetValue(AxisLabelContainerStyleProperty);
        }

        /// <summary>
        /// Identifies the AxisLabel dependency property
        /// </summary>
        public static readonly DependencyProperty AxisLabelProperty = DependencyProperty.RegisterAttached("AxisLabel", typeof(AxisLabelControl), typeof(AlertsCreatorModifier), new PropertyMetadata(null));

        /// <summary>
        /// Sets the AxisLabel dependency property
        /// </summary>
        protected static void SetAxisLabel(DependencyObject element, AxisLabelControl value)
        {
            element.SetValue(AxisLabelProperty, value);
        }

        /// <summary>
        /// Gets the AxisLabel dependency property
        /// </summary>
        protected static AxisLabelControl GetAxisLabel(DependencyObject element)
        {
            return (AxisLabelControl)element.GetValue(AxisLabelProperty);
        }

        #endregion

        public AlertsCreatorModifier()
        {
            DefaultStyleKey = typeof(AlertsCreatorModifier);


            _creatorView = new AlertsChartCreatorView();
        }

        /// <summary>
        /// These four overrides send the base class's lookups for label template, container style
        /// and cached label to the attached properties above, so each cached label is stored on the
        /// axis it belongs to.
        /// </summary>
        protected override DataTemplate GetAxisLabelTemplate(AxisBase axis)
        {
            return GetAxisLabelTemplate((DependencyObject)axis);
        }

        protected override Style GetAxisLabelContainerStyle(AxisBase axis)
        {
            return GetAxisLabelContainerStyle((DependencyObject)axis);
        }

        protected override AxisLabelControl GetCachedAxisLabel(AxisBase axis)
        {
            return GetAxisLabel(axis);
        }

        protected override void CacheAxisLabel(AxisBase axis, AxisLabelControl axisLabel)
        {
            SetAxisLabel(axis, axisLabel);
        }

        public override void OnAttached()
        {
            base.OnAttached();
            // A NaN point marks that there is no current pointer position yet.
            CurrentPoint = new Point(double.NaN, double.NaN);
            ClearAll();
        }

        public override void OnDetached()
        {
            base.OnDetached();
            ClearAll();
        }

        protected override void OnParentSurfaceMouseEnter()
        {
            // Entering the surface starts from a clean state and removes any line and view left
            // from the previous hover.
            ClearAll();
        }
        protected override void HandleMasterMouseEvent(Point mousePoint)
        {
            SciChartDebugLogger.Instance.WriteLine("CursorModifier Master MouseMove: {0}, {1}", mousePoint.X, mousePoint.Y);
            ShowHorizontalLine(mousePoint);

            // The line and creator view are updated on every move, but the axis label overlay only
            // when ShowAxisLabels is set.
            if (ShowAxisLabels)
            {
                UpdateYAxesOverlay(mousePoint);
            }
        }

        protected override bool IsEnabledAt(Point point)
        {
            // With more than one Y axis the modifier is off everywhere, since the price is always
            // read from the first Y axis.
            if (ParentSurface.YAxes.Count > 1)
            {
                return false;
            }

            var yAxis = ParentSurface.YAxes.FirstOrDefault();
            if (yAxis == null || !yAxis.IsPointWithinBounds(point))
            {
                // This branch keeps the modifier enabled while the pointer is over the creator
                // view, even when the point falls outside the axis bounds.
                if (ModifierSurface.Children.Contains(_creatorView) && _creatorView.IsMouseOver)
                {
                    return true;
                }
                return false;
            }
            return true;
        }

        private void ShowHorizontalLine(Point mousePoint)
        {
            var rect = ModifierSurface.GetBoundsRelativeTo(RootGrid);
            // A null _horizLine means neither the line nor the view is on the surface, so both are
            // added together on the first move after a clear.
            if (_horizLine == null)
            {
                _horizLine = new Line
                {
                    Style = LineOverlayStyle,
                    IsHitTestVisible = false
                };
                ModifierSurface.Children.Add(_horizLine);
                ModifierSurface.Children.Add(_creatorView);
            }
            // The view is placed flush with the right edge and centred on the pointer. For
            // example, with a surface 800 wide, a view of 120 by 30 and the pointer at Y 200, Left
            // is 680 and Top is 185.
            Canvas.SetLeft(_creatorView, rect.Width - _creatorView.ActualWidth);
            Canvas.SetTop(_creatorView, mousePoint.Y - _creatorView.ActualHeight/2);
            _horizLine.X1 = 0;
            _horizLine.X2 = rect.Width - 1;
            _horizLine.Y1 = mousePoint.Y;
            _horizLine.Y2 = mousePoint.Y;

            var yAxis = YAxes.FirstOrDefault();
            if (yAxis != null)
            {
                var result = yAxis.HitTest(mousePoint);
                // The value is parsed from the axis label text with the current culture, so it has
                // only the precision of the axis format. If parsing fails, the previous
                // TriggeredValue stays.
                if(double.TryParse(result.AxisFormattedDataValue, out var triggerValue))
                    _creatorView.ViewModel.TriggeredValue = triggerValue;
            }

            // ChartSeries is read here without a null check, so it must be set before master mouse
            // moves arrive.
            var series = ChartSeries.FirstOrDefault(x => x.DataSeries.DataSeriesType == DataSeriesType.Ohlc);
            if (series?.DataSeries.LatestYValue != null)
            {
                var currentPrice = (double)series.DataSeries.LatestYValue;
                // With a latest value of 100, a pointer value of 102 sets IsBlue to true and 98
                // sets it to false. If there is no OHLC series or no latest value, IsBlue keeps
                // its previous value.
                _creatorView.ViewModel.IsBlue = _creatorView.ViewModel.TriggeredValue >= currentPrice;
            }
        }

        protected override void HandleSlaveMouseEvent(Point mousePoint)
        {
            // Slave events are only logged, and this modifier draws nothing for them.
            SciChartDebugLogger.Instance.WriteLine("CursorModifier Slave MouseMove: {0}, {1}", mousePoint.X, mousePoint.Y);
        }

        protected override void ClearAll()
        {
            if (ModifierSurface != null && _horizLine != null)
            {
                // Both elements are removed only when the line is present, matching how
                // ShowHorizontalLine adds them. Setting _horizLine to null makes the next move add
                // both again.
                if (ModifierSurface.Children.Contains(_horizLine))
                {
                    ModifierSurface.Children.Remove(_horizLine);
                    ModifierSurface.Children.Remove(_creatorView);
                    _horizLine = null;
                }
            }

            ClearOverlay();
            CurrentPoint = new Point(double.NaN, double.NaN);
        }

        private void ClearOverlay()
        {
            ClearAxesOverlay();
        }
    }
}
