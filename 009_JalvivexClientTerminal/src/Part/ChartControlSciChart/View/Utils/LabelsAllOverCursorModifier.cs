/*
 * Extends the snapping cursor so linked charts share one crosshair while showing axis labels only
 * where wanted. Each mouse move is forwarded to the base as a master event, and the original
 * master flag is kept in OldIsMaster so that only the master chart records MousePoint. Afterwards,
 * Y-axis labels are shown only on the master chart and X-axis labels only when IsBottom is set.
 * Each label takes its margin from YAxisLabelMargin or XAxisLabelMargin.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using JetBrains.Annotations;
using SciChart.Charting.ChartModifiers;
using SciChart.Core.Utility.Mouse;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils
{
    /// <summary>
    /// <see cref="LabelsAllOverCursorModifier"/> displays cursor labels on the Y axes of the master chart
    /// and on the X axes of the bottom chart.
    /// </summary>
    public partial class LabelsAllOverCursorModifier : SnappingCursorModifier
    {
        public static readonly DependencyProperty IsBottomProperty = DependencyProperty.Register(
            "IsBottom", typeof (bool), typeof (LabelsAllOverCursorModifier), new PropertyMetadata(default(bool)));

        public static readonly DependencyProperty YAxisLabelMarginProperty = DependencyProperty.Register(
            "YAxisLabelMargin", typeof (Thickness), typeof (LabelsAllOverCursorModifier),
            new PropertyMetadata(default(Thickness)));

        public static readonly DependencyProperty XAxisLabelMarginProperty = DependencyProperty.Register(
            "XAxisLabelMargin", typeof (Thickness), typeof (LabelsAllOverCursorModifier),
            new PropertyMetadata(default(Thickness)));

        public bool IsBottom
        {
            get { return (bool) GetValue(IsBottomProperty); }
            set { SetValue(IsBottomProperty, value); }
        }

        public Thickness YAxisLabelMargin
        {
            get { return (Thickness) GetValue(YAxisLabelMarginProperty); }
            set { SetValue(YAxisLabelMarginProperty, value); }
        }

        public Thickness XAxisLabelMargin
        {
            get { return (Thickness) GetValue(XAxisLabelMarginProperty); }
            set { SetValue(XAxisLabelMarginProperty, value); }
        }

        public override void OnModifierMouseMove(ModifierMouseArgs e)
    {
		ModifierMouseArgs eArgs;
        Point offsetPoint;
        // For a non-master event only the X position is kept and Y is pinned to 0, so (120, 45)
        // becomes (120, 0).
        if (!e.IsMaster)
        {
            var mousePoint = e.MousePoint;
			offsetPoint = new Point(mousePoint.X, 0);
        }
        else
        {
            offsetPoint = e.MousePoint;
        }
        
        // isMaster is forced to true so the base runs its master path on every linked chart. The
        // real flag travels as oldIsMaster.
        eArgs = new SnappingCursorModifierMouseArgs(offsetPoint, e.MouseButtons, e.Modifier, e.Delta, true, e.IsMaster, e.Source)
            {
                Handled = e.Handled
            };
        
        base.OnModifierMouseMove(eArgs);

        //Show the labels
        var yAxisLabelVisibility = e.IsMaster ? Visibility.Visible : Visibility.Collapsed;
        foreach (var yAxis in YAxes)
        {
            var axisLabel = GetAxisLabel(yAxis);
            axisLabel.Visibility = yAxisLabelVisibility;
            axisLabel.Margin = YAxisLabelMargin;
        }

        var xAxisLabelVisibility = IsBottom ? Visibility.Visible : Visibility.Collapsed;
        foreach (var xAxis in XAxes)
        {
            var axisLabel = GetAxisLabel(xAxis);
            axisLabel.Visibility = xAxisLabelVisibility;
            axisLabel.Margin = XAxisLabelMargin;
        }
    }
	}
}
