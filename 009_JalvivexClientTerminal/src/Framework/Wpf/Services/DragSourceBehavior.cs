/*
 * Lets an ItemsControl act as a drag source. A left-button press records the start point and sets
 * up deferred lookups of the dragged element and its data context. A move past the system drag
 * distance then runs a blocking DoDragDrop that carries a DragDropData. While that call runs,
 * handlers on the hosting window and the callbacks inside DragDropData report positions to
 * NotifyDragOver and NotifyDragEnd. Using the dragEntered flag, these turn into OnDragEnter,
 * OnDragOver and OnDragLeave calls, which create, move and remove a semi-transparent
 * DraggedAdorner. IsDragging is set on the associated control for as long as DoDragDrop runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Jalvivex.Common.Utils.LazyCreation;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Services
{
    public class DragSourceBehavior : Behavior<ItemsControl>
    {
        #region Members

        /// <summary>
        /// The associated control, cached at attach time and used as the reference for window
        /// lookup and the adorner layer.
        /// </summary>
        private ItemsControl itemsControl;

        /// <summary>
        /// Window that all mouse positions are measured against; it can be null at attach time, so
        /// it is resolved again on each press.
        /// </summary>
        private Window itemsControlWindow;

        /// <summary>
        /// Replaced on every left-button press with a wrapper around GetDraggedItem for that
        /// press's event args, so the visual-tree search only happens when a mouse move reads
        /// DraggedItem.
        /// </summary>
        private LazyCreator<FrameworkElement> lazyDraggedItem;

        /// <summary>
        /// Set on each press and cleared after a drag or a button release; a null here makes
        /// DraggedItemDataContext null, which blocks the move handler from starting another drag
        /// until the next press.
        /// </summary>
        private LazyCreator<object> lazyDraggedItemDataContext;

        /// <summary>
        /// Press point in window coordinates; it is the reference for the drag threshold and for
        /// adorner placement.
        /// </summary>
        private Point initialMousePosition;

        /// <summary>
        /// Press point minus the dragged element's origin in window coordinates, e.g. a press at
        /// (120,50) on an element whose origin is at (100,40) gives (20,10).
        /// </summary>
        private Vector initialMouseOffset;

        /// <summary>
        /// True between the first NotifyDragOver and the next NotifyDragEnd, so OnDragEnter runs
        /// once per entry and OnDragLeave runs only after an entry.
        /// </summary>
        private bool dragEntered;

        /// <summary>
        /// Non-null only while the drag visual is shown.
        /// </summary>
        private DraggedAdorner draggedAdorner;
        #endregion

        #region Attached Properties
        /// <summary>
        /// Template applied to the drag visual's content; it is read from the behavior instance
        /// itself, not from the associated control.
        /// </summary>
        public static readonly DependencyProperty DragDropTemplateProperty =
            DependencyProperty.RegisterAttached(
                "DragDropTemplate",
                typeof(DataTemplate),
                typeof(DragSourceBehavior),
                new UIPropertyMetadata(null));

        public static readonly DependencyProperty DragDropTemplateSelectorProperty =
            DependencyProperty.RegisterAttached(
                "DragDropTemplateSelector",
                typeof(DataTemplateSelector),
                typeof(DragSourceBehavior),
                new UIPropertyMetadata(null));

        /// <summary>
        /// Written on the associated control, not on the behavior, so styles on that control can
        /// react to an active drag.
        /// </summary>
        public static readonly DependencyProperty IsDraggingProperty =
            DependencyProperty.RegisterAttached(
                "IsDragging",
                typeof(bool),
                typeof(DragSourceBehavior),
                new PropertyMetadata(false));

        /// <summary>
        /// Marks an element in the visual tree as a drag root; the search for the dragged element
        /// starts counting only at or above a marked element.
        /// </summary>
        public static readonly DependencyProperty DragSourceProperty =
            DependencyProperty.RegisterAttached(
                "DragSource",
                typeof(bool),
                typeof(DragSourceBehavior),
                new UIPropertyMetadata(false));
        #endregion

        #region Behavior Overrides

        /// <summary>
        /// The window may still be null here if the control is not yet in a window; the press
        /// handler retries the lookup.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            itemsControl = AssociatedObject;

            // Retrieve the window control container
            itemsControlWindow = Window.GetWindow(itemsControl);

            // Attach handlers
            AssociatedObject.PreviewMouseLeftButtonDown += DragSourcePreviewMouseLeftButtonDownHandler;
            AssociatedObject.PreviewMouseLeftButtonUp += DragSourcePreviewMouseLeftButtonUpHandler;
            AssociatedObject.PreviewMouseMove += DragSourcePreviewMouseMoveHandler;
        }

        /// <summary>
        /// Only the control's mouse handlers need removing, because the window drag handlers are
        /// attached only for the length of one DoDragDrop call.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();

            // Detach handlers
            if (AssociatedObject != null)
            {
                AssociatedObject.PreviewMouseLeftButtonDown -= DragSourcePreviewMouseLeftButtonDownHandler;
                AssociatedObject.PreviewMouseLeftButtonUp -= DragSourcePreviewMouseLeftButtonUpHandler;
                AssociatedObject.PreviewMouseMove -= DragSourcePreviewMouseMoveHandler;
            }
        }
        #endregion

        #region Properties

        protected ItemsControl ItemsControl => itemsControl;

        protected Window ItemsControlWindow => itemsControlWindow;

        /// <summary>
        /// Null before the first press; after that it evaluates GetDraggedItem for the most recent
        /// press.
        /// </summary>
        protected FrameworkElement DraggedItem => lazyDraggedItem?.Component;

        protected object DraggedItemDataContext => lazyDraggedItemDataContext?.Component;

        public DataTemplate DragDropTemplate
        {
            get => (DataTemplate)GetValue(DragDropTemplateProperty);
            set => SetValue(DragDropTemplateProperty, value);
        }

        public DataTemplateSelector DragDropTemplateSelector
        {
            get => (DataTemplateSelector)GetValue(DragDropTemplateSelectorProperty);
            set => SetValue(DragDropTemplateSelectorProperty, value);
        }

        /// <summary>
        /// Reads the flag from the associated control; the setter throws because only the drag code
        /// writes this value.
        /// </summary>
        public bool IsDragging
        {
            get => (bool)AssociatedObject.GetValue(IsDraggingProperty);
            set => throw new NotSupportedException();
        }
        #endregion

        #region DragSource

        public static bool GetDragSource(DependencyObject obj)
        {
            return (bool)obj.GetValue(DragSourceProperty);
        }

        public static void SetDragSource(DependencyObject obj, bool value)
        {
            obj.SetValue(DragSourceProperty, value);
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Returns the child itself when it is a T and marked as DragSource; otherwise it climbs
        /// the tree and passes along whether the child was marked.
        /// </summary>
        private static T TryFindDraggableParentOrSelf<T>(DependencyObject child)
        where T : DependencyObject
        {
            var dragSource = child != null && GetDragSource(child);

            var typedParent = child as T;

            if (typedParent != null && dragSource)
                return typedParent;

            return TryFindDraggableParent<T>(child, dragSource);
        }

        /// <summary>
        /// Walks up the visual tree one parent at a time. The dragSource flag latches to true at
        /// the first marked ancestor, and the first T met at or after that point is returned. For
        /// example, a TextBlock inside a ListBox marked DragSource gives that ListBox. It returns
        /// null when the root is reached first.
        /// </summary>
        private static T TryFindDraggableParent<T>(DependencyObject child, bool dragSource = false)
            where T : DependencyObject
        {
            if (child == null)
                return null;

            var parent = VisualTreeHelper.GetParent(child);
            if (parent == null)
                return null;

            if (!dragSource)
                dragSource = GetDragSource(parent);

            var typedParent = parent as T;
            if (typedParent != null && dragSource)
                return typedParent;

            return TryFindDraggableParent<T>(parent, dragSource);
        }

        /// <summary>
        /// Override point for choosing a different dragged element; the default returns an
        /// ItemsControl, not an item container.
        /// </summary>
        protected virtual FrameworkElement GetDraggedItem(MouseButtonEventArgs args)
        {
            return TryFindDraggableParentOrSelf<ItemsControl>((DependencyObject)args.OriginalSource);
        }

        /// <summary>
        /// The default reads DraggedItem, so evaluating the data context also triggers the
        /// dragged-element lookup.
        /// </summary>
        protected virtual object GetDraggedItemDataContext(MouseButtonEventArgs args)
        {
            return DraggedItem?.DataContext;
        }
        #endregion

        #region AssociatedObject Event Handlers

        /// <summary>
        /// Each press replaces both deferred lookups, so they capture this press's OriginalSource.
        /// </summary>
        private void DragSourcePreviewMouseLeftButtonDownHandler(object sender, MouseButtonEventArgs e)
        {
            lazyDraggedItem = new LazyCreator<FrameworkElement>(() => GetDraggedItem(e));
            lazyDraggedItemDataContext = new LazyCreator<object>(() => GetDraggedItemDataContext(e));

            // The control may not have been in a window when the behavior was attached.
            if (itemsControlWindow == null)
                itemsControlWindow = Window.GetWindow(itemsControl);

            // Stored in window coordinates so later move positions taken from the same window can
            // be compared to it.
            initialMousePosition = e.GetPosition(itemsControlWindow);
        }

        private void DragSourcePreviewMouseMoveHandler(object sender, MouseEventArgs e)
        {
            // Because of short-circuiting, the dragged element is looked up only after the
            // threshold is passed, and the released-button check stops a drag from starting after
            // the button has already been let go.
            if (IsDragThresholdExceeded(initialMousePosition, e.GetPosition(itemsControlWindow))
                && DraggedItem != null
                && DraggedItemDataContext != null
                && IsDragAllowed()
                && e.LeftButton != MouseButtonState.Released)
            {
                // Offset between the press point and the dragged element's top-left corner, both
                // in window coordinates; UpdateDraggedAdorner uses it to keep the drag visual
                // aligned with the pointer.
                initialMouseOffset = initialMousePosition - DraggedItem.TranslatePoint(new Point(), itemsControlWindow);

                // The payload is stored under DragDropData's format name and carries the event
                // source, the dragged data context and the NotifyDragOver and NotifyDragEnd
                // callbacks, so code that receives the data can report positions back to this
                // behavior.
                var dragData = new DataObject(
                    DragDropData.DataFormat.Name,
                    new DragDropData(e.Source, DraggedItemDataContext, NotifyDragOver, NotifyDragEnd));

                // Set Window.AllowDrop to true to avoid the user to see the forbid cursor.
                var oldAllowDropValue = itemsControlWindow.AllowDrop;
                itemsControlWindow.AllowDrop = true;

                // Attach handlers
                itemsControlWindow.DragEnter += WindowDragEnterHandler;
                // Window handlers cover areas with no drop target, so the drag visual keeps
                // following the pointer everywhere in the window.
                itemsControlWindow.DragOver += WindowDragOverHandler;
                itemsControlWindow.DragLeave += WindowDragLeaveHandler;

                // Set before the blocking call so bindings see the drag for its whole duration.
                AssociatedObject.SetValue(IsDraggingProperty, true);

                // Blocks until the drop completes or is cancelled, offering only the Move effect;
                // the window handlers and DragDropData callbacks run during this call.
                DragDrop.DoDragDrop((DependencyObject)sender, dragData, DragDropEffects.Move);

                // Removes the drag visual if no DragLeave arrived, for example when the drop
                // happens inside the window.
                NotifyDragEnd();

                // Restore Window.AllowDrop old value
                itemsControlWindow.AllowDrop = oldAllowDropValue;

                // Detach handlers
                itemsControlWindow.DragEnter -= WindowDragEnterHandler;
                itemsControlWindow.DragOver -= WindowDragOverHandler;
                itemsControlWindow.DragLeave -= WindowDragLeaveHandler;

                // Cleared only after the drag has finished and every handler has been removed.
                AssociatedObject.SetValue(IsDraggingProperty, false);

                // Cleanup
                lazyDraggedItemDataContext = null;
            }
        }

        /// <summary>
        /// A release without a drag also clears the data context, so a later move with no new press
        /// cannot start a drag.
        /// </summary>
        private void DragSourcePreviewMouseLeftButtonUpHandler(object sender, MouseButtonEventArgs e)
        {
            AssociatedObject.SetValue(IsDraggingProperty, false);

            // Cleanup
            lazyDraggedItemDataContext = null;
        }
        #endregion

        #region DragWindow Event Handlers

        /// <summary>
        /// Reports the position so the drag visual follows the pointer. When the event reaches the
        /// window it is marked handled with no drop effect.
        /// </summary>
        private void WindowDragEnterHandler(object sender, DragEventArgs e)
        {
            NotifyDragOver(e.GetPosition(itemsControlWindow));

            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        private void WindowDragOverHandler(object sender, DragEventArgs e)
        {
            NotifyDragOver(e.GetPosition(itemsControlWindow));

            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// Leaving the window removes the drag visual; re-entering recreates it because
        /// NotifyDragEnd resets dragEntered.
        /// </summary>
        private void WindowDragLeaveHandler(object sender, DragEventArgs e)
        {
            NotifyDragEnd();
            e.Handled = true;
        }
        #endregion

        #region Private Methods

        private static BitmapSource FrameworkElementToBitmap(FrameworkElement element)
        {
            var visualSource = PresentationSource.FromVisual(element);

            double logicalScreenHeight = visualSource.CompositionTarget.TransformToDevice.M11 * 96;
            double logicalScreenVertical = visualSource.CompositionTarget.TransformToDevice.M22 * 96;

            var height = element.ActualHeight + element.Margin.Top + element.Margin.Bottom;
            var renderTargetBitmap = new RenderTargetBitmap(
                (int)(element.ActualWidth + element.Margin.Left + element.Margin.Right),
                (int)height,
                logicalScreenHeight,
                logicalScreenVertical,
                PixelFormats.Default);

            renderTargetBitmap.Render(element);

            return renderTargetBitmap;
        }

        /// <summary>
        /// The first position report after an end creates the adorner through OnDragEnter; every
        /// report then moves it.
        /// </summary>
        private void NotifyDragOver(Point currentPosition)
        {
            if (!dragEntered)
            {
                dragEntered = true;
                OnDragEnter();
            }

            OnDragOver(currentPosition);
        }

        /// <summary>
        /// Repeated calls do nothing until another NotifyDragOver happens, so calling it from
        /// DragLeave and again after DoDragDrop leaves only one OnDragLeave.
        /// </summary>
        private void NotifyDragEnd()
        {
            if (dragEntered)
            {
                dragEntered = false;
                OnDragLeave();
            }
        }
        #endregion

        #region Drag handling methods

        /// <summary>
        /// Overrides that skip the base call also skip creating, moving or removing the drag
        /// visual.
        /// </summary>
        protected virtual void OnDragEnter()
        {
            CreateDraggedAdorner();
        }

        protected virtual void OnDragOver(Point currentPosition)
        {
            UpdateDraggedAdorner(currentPosition);
        }

        protected virtual void OnDragLeave()
        {
            RemoveDraggedAdorner();
        }
        #endregion

        #region Adorner's Handling

        /// <summary>
        /// Reads both deferred lookups here. The adorner is added to the adorner layer of the items
        /// control but adorns the dragged element.
        /// </summary>
        private void CreateDraggedAdorner()
        {
            if (draggedAdorner == null)
            {
                var layer = AdornerLayer.GetAdornerLayer(itemsControl);
                draggedAdorner = new DraggedAdorner(DraggedItemDataContext, DragDropTemplate, DragDropTemplateSelector,
                    DraggedItem, layer);
            }
        }

        /// <summary>
        /// Position equals pointer travel plus the press offset. With a press at (120,50), an
        /// offset of (20,10) and the pointer now at (130,55), the result is (30,15), before the
        /// adorner applies its own shift.
        /// </summary>
        private void UpdateDraggedAdorner(Point currentPosition)
        {
            if (draggedAdorner != null)
            {
                draggedAdorner.SetPosition(currentPosition.X - initialMousePosition.X + initialMouseOffset.X,
                    currentPosition.Y - initialMousePosition.Y + initialMouseOffset.Y);
            }
        }

        private void RemoveDraggedAdorner()
        {
            if (draggedAdorner != null)
            {
                draggedAdorner.Detach();
                draggedAdorner = null;
            }
        }

        /// <summary>
        /// Reaching the system minimum on either axis is enough, so a purely vertical or purely
        /// horizontal move can start a drag.
        /// </summary>
        private static bool IsDragThresholdExceeded(Point initialMousePosition, Point currentPosition)
        {
            return Math.Abs(currentPosition.X - initialMousePosition.X) >= SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(currentPosition.Y - initialMousePosition.Y) >= SystemParameters.MinimumVerticalDragDistance;
        }
        #endregion

        #region Drag handling methods

        /// <summary>
        /// Checked after the element and data context have been resolved, so an override can look
        /// at them.
        /// </summary>
        protected virtual bool IsDragAllowed()
        {
            return true;
        }
        #endregion

        #region Sub Classes

        /// <summary>
        /// Shows the dragged data context at 70% opacity through a ContentPresenter that uses the
        /// behavior's template and selector. It is not hit-testable, so drag events reach the
        /// elements under the pointer instead.
        /// </summary>
        private class DraggedAdorner : Adorner
        {
            #region Members

            private readonly ContentPresenter contentPresenter;

            private readonly AdornerLayer adornerLayer;

            /// <summary>
            /// Translation applied in GetDesiredTransform; it is set by SetPosition.
            /// </summary>
            private double left;

            private double top;
            #endregion

            public DraggedAdorner(
                object dragDropData, 
                DataTemplate dragDropTemplate,
                DataTemplateSelector dragDropTemplateSelector,
                UIElement adornedElement, 
                AdornerLayer adornerLayer)
            : base(adornedElement)
            {
                // Keeps the adorner from taking drag events meant for drop targets under the
                // pointer.
                IsHitTestVisible = false;

                this.adornerLayer = adornerLayer;

                contentPresenter = new ContentPresenter();
                contentPresenter.Content = dragDropData;
                contentPresenter.ContentTemplate = dragDropTemplate;
                contentPresenter.ContentTemplateSelector = dragDropTemplateSelector;

                contentPresenter.Opacity = 0.7;

                // Adding itself to the layer here means creating the adorner also shows it; Detach
                // reverses this.
                adornerLayer.Add(this);
            }

            public void SetPosition(double left, double top)
            {
                this.left = left - 1; // The adorner is slightly shifted if we use the drag adorner's center (trial & error, don't know why).
                this.top = top + 13; // Idem. Don't ask me why but it works.

                // Update makes the layer query GetDesiredTransform again, which is where the new
                // left and top take effect.
                if (adornerLayer != null)
                    adornerLayer.Update(AdornedElement);
            }

            /// <summary>
            /// Sizes the adorner to whatever the template produces for the data context.
            /// </summary>
            protected override Size MeasureOverride(Size constraint)
            {
                contentPresenter.Measure(constraint);
                return contentPresenter.DesiredSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                contentPresenter.Arrange(new Rect(finalSize));
                return finalSize;
            }

            /// <summary>
            /// There is only one child, so the index is ignored; this matches VisualChildrenCount.
            /// </summary>
            protected override Visual GetVisualChild(int index)
            {
                return contentPresenter;
            }

            protected override int VisualChildrenCount => 1;

            /// <summary>
            /// Adds the translation after the layer's own transform for the adorned element, so the
            /// offset moves the visual away from where the layer would normally place it.
            /// </summary>
            public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
            {
                var result = new GeneralTransformGroup();
                result.Children.Add(base.GetDesiredTransform(transform));
                result.Children.Add(new TranslateTransform(left, top));
                return result;
            }

            public void Detach()
            {
                adornerLayer.Remove(this);
            }
        }
        #endregion
    }
}
