/*
 * Adds an insertion marker to drops onto an ItemsControl by overriding BaseDropTargetBehavior's
 * enter, over and leave hooks. The marker is a SplitterAdorner line drawn at the start or end edge
 * of the target element. The edge depends on whether the pointer is in the first half along the
 * panel's orientation, which is read once at attach time. IsDropAllowed accepts the dragged data
 * context when there is no ItemsSource, when the source is a non-generic IList, or when it is an
 * IList<T> whose T accepts the data context's type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Services
{
    /// <summary>
    /// This behavior allows a collection of items to play the role of a drop target for drag & drop operations.
    /// When a drop occur onto this target, it updates the associated ItemsSource collection by inserting the dragged data in it.
    /// </summary>
    public abstract class DropTargetBehavior : BaseDropTargetBehavior
    {
        #region Members

        /// <summary>
        /// The associated object cast at attach time; the cast throws if the behavior is attached
        /// to something that is not an ItemsControl.
        /// </summary>
        private ItemsControl itemsControl;

        /// <summary>
        /// Read once in OnAttached, so later changes to the panel's orientation are not picked up.
        /// </summary>
        private bool isVerticalOrientation;

        /// <summary>
        /// Non-null only while the insertion line is shown.
        /// </summary>
        private SplitterAdorner splitterAdorner;
        #endregion

        #region Attached Properties
        /// <summary>
        /// Brush for the insertion line, defaulting to black.
        /// </summary>
        public static readonly DependencyProperty DragSplitterColorProperty =
            DependencyProperty.RegisterAttached(
                "DragSplitterColor",
                typeof(Brush),
                typeof(DropTargetBehavior),
                new PropertyMetadata(Brushes.Black));
        #endregion

        #region Behavior Overrides

        /// <summary>
        /// Orientation is detected here; if no StackPanel or WrapPanel is found yet, the behavior
        /// treats the list as vertical.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            itemsControl = (ItemsControl)AssociatedObject;
            isVerticalOrientation = HasVerticalOrientation(itemsControl);
        }
        #endregion

        #region Properties

        protected ItemsControl ItemsControl => itemsControl;

        protected bool IsVerticalOrientation => isVerticalOrientation;

        public Brush DragSplitterColor
        {
            get => (Brush)GetValue(DragSplitterColorProperty);
            set => SetValue(DragSplitterColorProperty, value);
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// The target is the ItemsControl that WpfUiHelper.TryFindParent returns for the element
        /// under the pointer.
        /// </summary>
        protected override FrameworkElement GetTargetItem(DragEventArgs args)
        {
            return WpfUiHelper.TryFindParent<ItemsControl>((DependencyObject)args.OriginalSource);
        }
        #endregion

        #region Drag Handling Methods

        protected override void OnDragEnter(DragEventArgs args)
        {
            CreateInsertionAdorner(args);
        }

        protected override void OnDragOver(DragEventArgs args)
        {
            UpdateInsertionAdorner(args);
        }

        protected override void OnDragLeave(DragEventArgs args)
        {
            RemoveInsertionAdorner();
        }

        /// <summary>
        /// Checks the runtime type of the dragged data context against the element type of the
        /// bound collection. For example, with an ObservableCollection&lt;Animal&gt; source, a
        /// dragged Dog is accepted and a dragged string is rejected.
        /// </summary>
        protected override bool IsDropAllowed()
        {
            if (DragDropData.IsNullOrEmpty())
                return false;

            var draggedItemDataContext = DragDropData.DataContext;

            var linkedCollectionAsIEnumerable = itemsControl.ItemsSource;

            // With no ItemsSource there is no element type to check against, so any drop is
            // allowed.
            if (linkedCollectionAsIEnumerable == null)
                return true;

            var draggedItemDataContextType = draggedItemDataContext.GetType();
            var linkedCollectionType = linkedCollectionAsIEnumerable.GetType();

            var genericIListInterface = linkedCollectionType.GetInterface("IList`1");
            if (genericIListInterface != null)
                return genericIListInterface.GetGenericArguments()[0].IsAssignableFrom(draggedItemDataContextType);

            // A non-generic IList can hold any object, so the type is not checked.
            if (typeof(System.Collections.IList).IsAssignableFrom(linkedCollectionType))
                return true;

            // Other enumerables, with no IList to insert into, are rejected.
            return false;
        }
        #endregion

        #region Adorner's Handling

        /// <summary>
        /// Creates the line only when the base behavior has found a target, placing it on the side
        /// chosen by the pointer's current half.
        /// </summary>
        private void CreateInsertionAdorner(DragEventArgs args)
        {
            if (TargetItem != null)
            {
                var isInFirstHalf = IsInFirstHalf(TargetItem, args);
                var adornedElement = GetAdornedElement();

                var layer = AdornerLayer.GetAdornerLayer(adornedElement);
                splitterAdorner = new SplitterAdorner(adornedElement, layer, DragSplitterColor, isVerticalOrientation, isInFirstHalf);
            }
        }

        /// <summary>
        /// Override point for adorning something other than the whole target, such as a single item
        /// container.
        /// </summary>
        protected virtual UIElement GetAdornedElement()
        {
            return TargetItem;
        }

        /// <summary>
        /// Only the side changes during a drag. InvalidateVisual makes OnRender run again with the
        /// new IsInFirstHalf.
        /// </summary>
        private void UpdateInsertionAdorner(DragEventArgs args)
        {
            if (splitterAdorner != null)
            {
                var container = (FrameworkElement)splitterAdorner.AdornedElement;

                splitterAdorner.IsInFirstHalf = IsInFirstHalf(container, args);
                splitterAdorner.InvalidateVisual();
            }
        }

        private void RemoveInsertionAdorner()
        {
            if (splitterAdorner != null)
            {
                splitterAdorner.Detach();
                splitterAdorner = null;
            }
        }

        #endregion

        /// <summary>
        /// Splits the container at its midpoint along the list's direction. For a horizontal list
        /// 200 wide, a pointer at X=80 counts as the first half, which draws the line at the left
        /// edge.
        /// </summary>
        protected virtual bool IsInFirstHalf(FrameworkElement container, DragEventArgs args)
        {
            var point = args.GetPosition(container);

            if (!isVerticalOrientation)
                return point.X < container.ActualWidth / 2;

            return point.Y < container.ActualHeight / 2;
        }

        /// <summary>
        /// Looks at the Panel that WpfUiHelper.TryFindParent returns for the given element. Only
        /// StackPanel and WrapPanel orientations are read; a null element or any other panel counts
        /// as vertical.
        /// </summary>
        protected virtual bool HasVerticalOrientation(FrameworkElement itemContainer)
        {
            if (itemContainer == null)
                return true;

            var parent = WpfUiHelper.TryFindParent<Panel>(itemContainer);
            if (parent is StackPanel stackPanel)
                return stackPanel.Orientation == Orientation.Vertical;

            if (parent is WrapPanel wrapPanel)
                return wrapPanel.Orientation == Orientation.Vertical;

            return true;
        }

        #region Private Classes

        /// <summary>
        /// Draws a 2-pixel line along one edge of the adorned element to show where a drop would
        /// insert. It is added to the layer as soon as it is created.
        /// </summary>
        public class SplitterAdorner : Adorner
        {
            #region Members

            /// <summary>
            /// Inset from each end of the line for elements at least 32 units long.
            /// </summary>
            private const double Padding = 8;

            /// <summary>
            /// Receives the list's vertical flag: a vertical list gets a horizontal line across the
            /// element's width.
            /// </summary>
            private readonly bool isSeparatorHorizontal;

            /// <summary>
            /// Adorner Layer used by the Behavior to store this adorner.
            /// Queried by the Behavior to remove the adorner at the end of the drag operation.
            /// </summary>
            private readonly AdornerLayer adornerLayer;

            private readonly Pen pen;
            #endregion

            /// <summary>
            /// True puts the line on the top or left edge, false on the bottom or right edge.
            /// </summary>
            public bool IsInFirstHalf { get; set; }

            #region Constructors - Destructor
            public SplitterAdorner(UIElement adornedElement, AdornerLayer adornerLayer, Brush splitterColor, bool isSeparatorHorizontal, bool isInFirstHalf)
                : base(adornedElement)
            {
                IsHitTestVisible = false;

                this.isSeparatorHorizontal = isSeparatorHorizontal;
                IsInFirstHalf = isInFirstHalf;

                this.adornerLayer = adornerLayer;

                IsHitTestVisible = false;
                pen = new Pen
                {
                    Brush = splitterColor,
                    Thickness = 2
                };

                // Freezing makes the pen unmodifiable, so WPF does not need to track changes to it
                // while rendering.
                pen.Freeze();

                adornerLayer.Add(this);
            }
            #endregion

            #region Overrides

            protected override void OnRender(DrawingContext drawingContext)
            {
                Point startPoint, endPoint;
                CalculateStartAndEndPoint(out startPoint, out endPoint);

                drawingContext.DrawLine(pen, startPoint, endPoint);
            }
            #endregion

            /// <summary>
            /// For a horizontal line on an element 100 wide, the offset is 8, so the line runs from
            /// X=8 to X=92; at width 20 the offset is 5, giving X=5 to 15. Y is 0 for the first
            /// half and the height otherwise, and half the pen thickness is added so a 2-pixel line
            /// covers 0 to 2 at the top edge. The vertical case mirrors this on the other axis.
            /// </summary>
            private void CalculateStartAndEndPoint(out Point startPoint, out Point endPoint)
            {
                startPoint = new Point();
                endPoint = new Point();

                double w = AdornedElement.RenderSize.Width;
                double h = AdornedElement.RenderSize.Height;

                if (isSeparatorHorizontal)
                {
                    double offset = 32 > w ? w / 4 : Padding;

                    startPoint.X = offset;
                    endPoint.X = w - offset;

                    if (!IsInFirstHalf)
                    {
                        startPoint.Y = h;
                        endPoint.Y = h;
                    }

                    startPoint.Y += pen.Thickness / 2;
                    endPoint.Y += pen.Thickness / 2;
                }
                else
                {
                    double offset = 32 > h ? h / 4 : Padding;

                    startPoint.Y = offset;
                    endPoint.Y = h - offset;

                    if (!IsInFirstHalf)
                    {
                        startPoint.X = w;
                        endPoint.X = w;
                    }

                    startPoint.X += pen.Thickness / 2;
                    endPoint.X += pen.Thickness / 2;
                }
            }

            /// <summary>
            /// Detaches the adorner from the AdornerLayer
            /// </summary>
            public void Detach()
            {
                adornerLayer.Remove(this);
            }
        }
        #endregion
    }
}
