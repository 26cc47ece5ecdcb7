using System;
using System.Windows;
using System.Windows.Interactivity;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Services
{
    /// <summary>
    /// What DragSourceBehavior puts on the clipboard of a drag: the dragged item's data context and
    /// callbacks that tell the source where the drag is and when it ends.
    /// </summary>
    public class DragDropData
    {
        public static readonly DataFormat DataFormat = DataFormats.GetDataFormat(typeof(DragDropData).FullName);

        private readonly Action<Point> notifyDragOver;
        private readonly Action notifyDragEnd;

        public DragDropData(object source, object dataContext, Action<Point> notifyDragOver, Action notifyDragEnd)
        {
            this.Source = source;
            this.DataContext = dataContext;
            this.notifyDragOver = notifyDragOver;
            this.notifyDragEnd = notifyDragEnd;
        }

        public object Source { get; }

        public object DataContext { get; }

        /// <summary>
        /// Position in the source window's coordinates.
        /// </summary>
        public void NotifyDragOver(Point position) => this.notifyDragOver?.Invoke(position);

        public void NotifyDragEnd() => this.notifyDragEnd?.Invoke();
    }

    public static class DragDropDataExtensions
    {
        public static bool IsNullOrEmpty(this DragDropData data) => data?.DataContext == null;
    }

    /// <summary>
    /// Accepts DragDropData dropped onto the associated element. Subclasses say which item is the
    /// target, whether the drop is allowed and what a drop does; they get enter, over and leave
    /// calls while an allowed drag is over the element. Drags carrying no DragDropData are refused.
    /// </summary>
    public abstract class BaseDropTargetBehavior : Behavior<FrameworkElement>
    {
        private bool entered;

        protected DragDropData DragDropData { get; private set; }

        protected FrameworkElement TargetItem { get; private set; }

        protected object TargetItemDataContext => TargetItem?.DataContext;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.AllowDrop = true;
            AssociatedObject.PreviewDragEnter += OnPreviewDragOver;
            AssociatedObject.PreviewDragOver += OnPreviewDragOver;
            AssociatedObject.PreviewDragLeave += OnPreviewDragLeave;
            AssociatedObject.PreviewDrop += OnPreviewDrop;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewDragEnter -= OnPreviewDragOver;
            AssociatedObject.PreviewDragOver -= OnPreviewDragOver;
            AssociatedObject.PreviewDragLeave -= OnPreviewDragLeave;
            AssociatedObject.PreviewDrop -= OnPreviewDrop;
        }

        /// <summary>
        /// The item under the cursor; by default the associated element itself.
        /// </summary>
        protected virtual FrameworkElement GetTargetItem(DragEventArgs args) => AssociatedObject;

        protected abstract bool IsDropAllowed();

        protected abstract void DoDrop(DragEventArgs args);

        protected virtual void OnDragEnter(DragEventArgs args)
        {
        }

        protected virtual void OnDragOver(DragEventArgs args)
        {
        }

        protected virtual void OnDragLeave(DragEventArgs args)
        {
        }

        private void OnPreviewDragOver(object sender, DragEventArgs args)
        {
            DragDropData = args.Data.GetData(DragDropData.DataFormat.Name) as DragDropData;
            var window = Window.GetWindow(AssociatedObject);
            if (window != null)
                DragDropData?.NotifyDragOver(args.GetPosition(window));

            var targetItem = GetTargetItem(args);
            if (entered && targetItem != TargetItem)
                Leave(args);
            TargetItem = targetItem;

            var allowed = !DragDropData.IsNullOrEmpty() && IsDropAllowed();
            if (allowed && !entered)
            {
                entered = true;
                OnDragEnter(args);
            }
            else if (allowed)
                OnDragOver(args);
            else if (entered)
                Leave(args);

            args.Effects = allowed ? DragDropEffects.Move : DragDropEffects.None;
            args.Handled = true;
        }

        private void OnPreviewDragLeave(object sender, DragEventArgs args)
        {
            if (entered)
                Leave(args);
            args.Handled = true;
        }

        private void OnPreviewDrop(object sender, DragEventArgs args)
        {
            if (entered)
                Leave(args);
            if (!DragDropData.IsNullOrEmpty() && IsDropAllowed())
                DoDrop(args);
            DragDropData?.NotifyDragEnd();
            args.Handled = true;
        }

        private void Leave(DragEventArgs args)
        {
            entered = false;
            OnDragLeave(args);
        }
    }
}
