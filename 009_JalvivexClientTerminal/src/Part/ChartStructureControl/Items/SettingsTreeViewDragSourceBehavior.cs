/*
 * Extends a drag-source behavior for the settings tree. When a drag enters and the dragged item's
 * data context is a SeriesSettingsViewModel, it sets SeriesDragging on the associated element. On
 * every drag enter it also covers the dragged item with a rectangle adorner filled with
 * DragSourceFill. Leaving clears the flag and detaches the adorner.
 */
namespace Jalvivex.ClientTerminal.Part.ChartStructureControl.Items
{
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;

    using Jalvivex.ClientTerminal.Framework.Wpf.Services;

    public class SettingsTreeViewDragSourceBehavior : DragSourceBehavior
    {
        #region Public Static Fields

        /// <summary>
        /// Defaults to black; the DragSourceFill property reads and writes this value on the
        /// behavior itself.
        /// </summary>
        public static readonly DependencyProperty DragSourceFillProperty = DependencyProperty.RegisterAttached(
            "DragSourceFill", 
            typeof(Brush), 
            typeof(SettingsTreeViewDragSourceBehavior), 
            new PropertyMetadata(Brushes.Black));

        /// <summary>
        /// Unlike DragSourceFill, this value is stored on AssociatedObject, so it can be read from
        /// the tree element itself.
        /// </summary>
        public static readonly DependencyProperty SeriesDraggingProperty = DependencyProperty.RegisterAttached(
            "SeriesDragging", 
            typeof(bool), 
            typeof(SettingsTreeViewDragSourceBehavior), 
            new PropertyMetadata(false));

        #endregion

        #region Fields

        private RectangleAdorner brushFillAdorner;

        #endregion

        #region Public Properties

        public Brush DragSourceFill
        {
            get
            {
                return (Brush)this.GetValue(DragSourceFillProperty);
            }

            set
            {
                this.SetValue(DragSourceFillProperty, value);
            }
        }

        public bool SeriesDragging
        {
            get
            {
                return (bool)this.AssociatedObject.GetValue(SeriesDraggingProperty);
            }

            set
            {
                // The flag is written only by OnDragEnter and OnDragLeave, so setting it through
                // this property is rejected.
                throw new System.NotSupportedException();
            }
        }

        #endregion

        #region Methods

        protected override void OnDragEnter()
        {
            if (this.DraggedItemDataContext is SeriesSettingsViewModel)
            {
                this.AssociatedObject.SetValue(SeriesDraggingProperty, true);
            }

            base.OnDragEnter();
            this.CreateBrushFillAdorner();
        }

        protected override void OnDragLeave()
        {
            // Cleared whatever was dragged, since OnDragEnter may or may not have set it.
            this.AssociatedObject.SetValue(SeriesDraggingProperty, false);
            base.OnDragLeave();
            this.RemoveBrushFillAdorner();
        }

        private void CreateBrushFillAdorner()
        {
            // The null check keeps repeated drag-enter calls from stacking a second adorner on the
            // dragged item.
            if (this.brushFillAdorner == null)
            {
                // In WPF, GetAdornerLayer returns null when no adorner layer lies above the
                // element.
                var layer = AdornerLayer.GetAdornerLayer(this.DraggedItem);

                this.brushFillAdorner = new RectangleAdorner(this.DraggedItem, layer, this.DragSourceFill, null);
            }
        }

        private void RemoveBrushFillAdorner()
        {
            if (this.brushFillAdorner != null)
            {
                this.brushFillAdorner.Detach();
                // Resetting the field lets the next drag enter create a fresh adorner.
                this.brushFillAdorner = null;
            }
        }

        #endregion
    }
}
