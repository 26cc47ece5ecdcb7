// Stand-in for SciChart, which no registry serves: written from this repository's calls only.
// Chart modifiers with their mouse hooks; the surface routes no mouse input and drawing does nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SciChart.Charting.Model;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;
using SciChart.Core.Utility.Mouse;

namespace SciChart.Core.Utility.Mouse
{
    /// <summary>
    /// Modifiers receive mouse calls through these hooks and act on the axes and series of the
    /// surface they are attached to; here nothing routes mouse input to them.
    /// </summary>
    public enum MouseButtons { None, Left, Middle, Right }

    /// <summary>
    /// Only None is offered, unlike SciChart, which also reports Shift, Ctrl and Alt.
    /// </summary>
    public enum MouseModifier { None }

    public interface IReceiveMouseEvents
    {
        void OnModifierMouseDown(ModifierMouseArgs e);
        void OnModifierMouseMove(ModifierMouseArgs e);
        void OnModifierMouseUp(ModifierMouseArgs e);
        void OnModifierMouseWheel(ModifierMouseArgs e);
    }

    public class ModifierMouseArgs : EventArgs
    {
        public ModifierMouseArgs(Point mousePoint, MouseButtons mouseButtons, MouseModifier modifier, int wheelDelta, bool isMaster, IReceiveMouseEvents master = null)
        {
            MousePoint = mousePoint;
            MouseButtons = mouseButtons;
            Modifier = modifier;
            Delta = wheelDelta;
            IsMaster = isMaster;
            Source = master;
        }

        public Point MousePoint { get; }
        public MouseButtons MouseButtons { get; }
        public MouseModifier Modifier { get; }
        public int Delta { get; }
        public bool IsMaster { get; }
        public IReceiveMouseEvents Source { get; }
        public bool Handled { get; set; }
    }
}

namespace SciChart.Charting.Model
{
    /// <summary>Series values under the cursor, shared with the view model.</summary>
    public class ChartDataObject { }
}

namespace SciChart.Charting.ChartModifiers
{
    public enum ExecuteOn { MouseLeftButton, MouseMiddleButton, MouseRightButton }

    public abstract class ChartModifierBase : ContentControl, IReceiveMouseEvents
    {
        private ISciChartSurface parentSurface;

        protected ChartModifierBase()
        {
            IsEnabledChanged += (s, e) => OnIsEnabledChanged();
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>Attaching to a surface calls OnAttached, leaving it OnDetached.</summary>
        public ISciChartSurface ParentSurface
        {
            get => parentSurface;
            set
            {
                if (parentSurface != null) OnDetached();
                parentSurface = value;
                if (value != null) OnAttached();
            }
        }

        public ExecuteOn ExecuteOn { get; set; }
        public ChartModifierSurface ModifierSurface => ParentSurface?.ModifierSurface;
        public UIElement RootGrid => ParentSurface?.RootGrid;
        public IEnumerable<IAxis> XAxes => ParentSurface?.XAxes ?? Enumerable.Empty<IAxis>();
        public IEnumerable<IAxis> YAxes => ParentSurface?.YAxes ?? Enumerable.Empty<IAxis>();
        public IAxis XAxis => XAxes.FirstOrDefault();

        public virtual void OnAttached() { }
        public virtual void OnDetached() { }
        public virtual void OnModifierMouseDown(ModifierMouseArgs e) { }
        public virtual void OnModifierMouseMove(ModifierMouseArgs e) { }
        public virtual void OnModifierMouseUp(ModifierMouseArgs e) { }
        public virtual void OnModifierMouseWheel(ModifierMouseArgs e) { }
        protected virtual void OnParentSurfaceMouseEnter() { }
        protected virtual void OnParentSurfaceMouseLeave() { }
        protected virtual void OnIsEnabledChanged() { }
        protected virtual void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) { }

        protected bool MatchesExecuteOn(MouseButtons mouseButtons, ExecuteOn executeOn) =>
            (executeOn == ExecuteOn.MouseLeftButton && mouseButtons == MouseButtons.Left) ||
            (executeOn == ExecuteOn.MouseMiddleButton && mouseButtons == MouseButtons.Middle) ||
            (executeOn == ExecuteOn.MouseRightButton && mouseButtons == MouseButtons.Right);

        /// <summary>Turns a point relative to the surface's root grid into one relative to the element.</summary>
        protected Point GetPointRelativeTo(Point point, UIElement element) =>
            RootGrid == null || element == null ? point : RootGrid.TranslatePoint(point, element);

        protected bool IsPointWithinBounds(ModifierMouseArgs e) =>
            ModifierSurface == null || new Rect(ModifierSurface.RenderSize).Contains(GetPointRelativeTo(e.MousePoint, ModifierSurface));

        protected void SetCursor(Cursor cursor)
        {
            if (ModifierSurface != null)
                ModifierSurface.Cursor = cursor;
        }
    }

    /// <summary>Holds its child modifiers and attaches them to the surface it is attached to.</summary>
    public class ModifierGroup : ChartModifierBase
    {
        private readonly ChartModifierBase[] childModifiers;

        /// <summary>
        /// Mouse calls made on the group are not passed on to these children, unlike SciChart's
        /// group, which forwards them.
        /// </summary>
        public ModifierGroup(params ChartModifierBase[] childModifiers) => this.childModifiers = childModifiers;

        public override void OnAttached()
        {
            foreach (var modifier in childModifiers)
                modifier.ParentSurface = ParentSurface;
        }

        public override void OnDetached()
        {
            foreach (var modifier in childModifiers)
                modifier.ParentSurface = null;
        }
    }

    /// <summary>Base of cursor-like modifiers: routes moves to the master or slave handler and keeps axis labels.</summary>
    public abstract class TooltipModifierBase : ChartModifierBase
    {
        private readonly Dictionary<AxisBase, AxisLabelControl> axisLabels = new Dictionary<AxisBase, AxisLabelControl>();

        public Point CurrentPoint { get; set; }
        public bool ShowAxisLabels { get; set; } = true;
        public Style LineOverlayStyle { get; set; }

        public override void OnModifierMouseMove(ModifierMouseArgs e)
        {
            CurrentPoint = e.MousePoint;
            if (!IsEnabledAt(e.MousePoint))
                ClearAll();
            else if (e.IsMaster)
                HandleMasterMouseEvent(e.MousePoint);
            else
                HandleSlaveMouseEvent(e.MousePoint);
        }

        protected virtual bool IsEnabledAt(Point point) => IsEnabled;
        protected virtual void HandleMasterMouseEvent(Point mousePoint) { }
        protected virtual void HandleSlaveMouseEvent(Point mousePoint) { }
        protected virtual void ClearAll() => ClearAxesOverlay();
        protected virtual DataTemplate GetAxisLabelTemplate(AxisBase axis) => null;
        protected virtual Style GetAxisLabelContainerStyle(AxisBase axis) => null;
        protected virtual AxisLabelControl GetCachedAxisLabel(AxisBase axis) => axisLabels.TryGetValue(axis, out var label) ? label : null;
        protected virtual void CacheAxisLabel(AxisBase axis, AxisLabelControl axisLabel) => axisLabels[axis] = axisLabel;

        /// <summary>The axis' label, made from the template and style on first use.</summary>
        protected AxisLabelControl GetAxisLabel(IAxis axis)
        {
            var axisBase = (AxisBase)axis;
            var label = GetCachedAxisLabel(axisBase);
            if (label == null)
            {
                label = new AxisLabelControl { ContentTemplate = GetAxisLabelTemplate(axisBase), Style = GetAxisLabelContainerStyle(axisBase) };
                CacheAxisLabel(axisBase, label);
            }
            return label;
        }

        /// <summary>Labels are not drawn by the stand-in.</summary>
        protected void UpdateYAxesOverlay(Point mousePoint) { }

        protected void ClearAxesOverlay() { }
    }

    /// <summary>
    /// Draws no crosshair or tooltip and never fills SeriesData, unlike SciChart's cursor modifier.
    /// </summary>
    public class CursorModifier : TooltipModifierBase
    {
        public ChartDataObject SeriesData { get; } = new ChartDataObject();
    }

    /// <summary>
    /// Shows no rollover markers or tooltips, unlike SciChart's rollover modifier.
    /// </summary>
    public class RolloverModifier : TooltipModifierBase { }

    /// <summary>Selects the series under the mouse and deselects the others.</summary>
    public class SeriesSelectionModifier : ChartModifierBase
    {
        public override void OnModifierMouseUp(ModifierMouseArgs e)
        {
            if (ParentSurface == null || !MatchesExecuteOn(e.MouseButtons, ExecuteOn))
                return;
            DeselectAll();
            // Series hit tests here always miss, so no series is found and a click only deselects;
            // SciChart's series hit-test their drawn data.
            var hit = ParentSurface.RenderableSeries.FirstOrDefault(s => s.IsVisible && s.HitTest(e.MousePoint, true).IsHit);
            if (hit != null)
                hit.IsSelected = true;
        }

        protected virtual void DeselectAll()
        {
            foreach (var series in ParentSurface?.RenderableSeries ?? Enumerable.Empty<Visuals.RenderableSeries.IRenderableSeries>())
                series.IsSelected = false;
        }
    }

    /// <summary>Each wheel notch (120) grows the axes by GrowFactor; wheel up shrinks them.</summary>
    public class MouseWheelZoomModifier : ChartModifierBase
    {
        public double GrowFactor { get; set; } = 0.1;
        public XyDirection XyDirection { get; set; } = XyDirection.XYDirection;

        public override void OnModifierMouseWheel(ModifierMouseArgs e)
        {
            if (!e.IsMaster)
                return;
            e.Handled = true;
            double value = -e.Delta / 120.0;
            PerformZoom(e.MousePoint, value, value);
        }

        protected virtual void PerformZoom(Point mousePoint, double xValue, double yValue)
        {
            if (XyDirection != XyDirection.YDirection)
                foreach (var axis in XAxes)
                    axis.ZoomBy(GrowFactor * xValue, GrowFactor * xValue);
            if (XyDirection != XyDirection.XDirection)
                foreach (var axis in YAxes)
                    axis.ZoomBy(GrowFactor * yValue, GrowFactor * yValue);
        }
    }

    /// <summary>
    /// Does nothing on a drag, unlike SciChart's, which scales or pans the X axis.
    /// </summary>
    public class XAxisDragModifier : ChartModifierBase { }
}
