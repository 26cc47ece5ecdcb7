/*
 * Handles drag and drop inside the chart structure tree view. It lets series, annotations and
 * panels be reordered by turning the pointer position into a target container, checking the source
 * and target kinds, and asking the chart settings manager to perform the move. The base class
 * supplies DragDropData for the dragged item and TargetItem with its data context. GetTargetItem
 * narrows the hit element to an item or panel container, and IsDropAllowed filters source and
 * target pairs. DoDrop picks one of three manager moves and passes a half flag from IsInFirstHalf.
 * While the drag is over the tree, a rectangle outlines the panel holding the target item.
 */
using System;
using Jalvivex.ClientTerminal.Framework.Wpf.Services;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars;
using SciChart.Drawing.Utility;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Part.ChartStructureControl.Items
{

    /// <summary>
    /// Behavior to be attached to tree view in order to support drag&amp;drop inside of it
    /// </summary>
    public class SettingsTreeViewDropTargetBehavior : DropTargetBehavior
    {
        /// <summary>
        /// Dependency property for <see cref="ChartSettingsManager"/>
        /// </summary>
        public static readonly DependencyProperty ChartSettingsManagerProperty =
            DependencyProperty.RegisterAttached("ChartSettingsManager", typeof(IChartSettingsManager), typeof(SettingsTreeViewDropTargetBehavior), new PropertyMetadata());

        /// <summary>
        /// Dependency property for <see cref="DragPanelOutline"/>
        /// </summary>
        public static readonly DependencyProperty DragPanelOutlineProperty =
            DependencyProperty.RegisterAttached("DragPanelOutline", typeof(Pen), typeof(SettingsTreeViewDropTargetBehavior), new PropertyMetadata(new Pen(Brushes.Black, 1)));

        /// <summary>
        /// This is the outline around the panel that holds the target item, and it is null when
        /// none is shown. It is created at most once per drag entry and cleared on leave.
        /// </summary>
        private RectangleAdorner panelOutlineAdorner;

        /// <summary>
        /// Chart settings manager that applies changes to view model
        /// </summary>
        public IChartSettingsManager ChartSettingsManager
        {
            get
            {
                return (IChartSettingsManager) GetValue(ChartSettingsManagerProperty);
            }
            set
            {
                SetValue(ChartSettingsManagerProperty, value);
            }
        }

        /// <summary>
        /// Outline that is shown when item is draged to an end of a list to create new panel
        /// </summary>
        public Pen DragPanelOutline
        {
            get
            {
                return (Pen) GetValue(DragPanelOutlineProperty);
            }
            set
            {
                SetValue(DragPanelOutlineProperty, value);
            }
        }

        /// <summary>
        /// The Source properties test the dragged item's data context, and the Target properties
        /// test the data context of the container under the pointer. The As variants below return
        /// null when the type does not match.
        /// </summary>
        private bool SourceIsSeries
        {
            get
            {
                return DragDropData.DataContext is SeriesSettingsViewModel;
            }
        }

        private bool SourceIsAnnotation
        {
            get
            {
                return DragDropData.DataContext is AnnotationSettingsViewModel;
            }
        }

        private bool SourceIsPanel
        {
            get
            {
                return DragDropData.DataContext is PanelSettingsViewModel;
            }
        }

        private bool TargetIsSeries
        {
            get
            {
                return TargetItemDataContext is SeriesSettingsViewModel;
            }
        }

        private bool TargetIsAnnotation
        {
            get
            {
                return TargetItemDataContext is AnnotationSettingsViewModel;
            }
        }

        private bool TargetIsPanel
        {
            get
            {
                return TargetItemDataContext is PanelSettingsViewModel;
            }
        }

        private SeriesSettingsViewModel SourceAsSeries
        {
            get { return DragDropData.DataContext as SeriesSettingsViewModel; }
        }
        private AnnotationSettingsViewModel SourceAsAnnotation
        {
            get { return DragDropData.DataContext as AnnotationSettingsViewModel; }
        }
        private PanelSettingsViewModel SourceAsPanel
        {
            get { return DragDropData.DataContext as PanelSettingsViewModel; }
        }

        private SeriesSettingsViewModel TargetAsSeries
        {
            get { return TargetItemDataContext as SeriesSettingsViewModel; }
        }
        private AnnotationSettingsViewModel TargetAsAnnotation
        {
            get { return TargetItemDataContext as AnnotationSettingsViewModel; }
        }
        private PanelSettingsViewModel TargetAsPanel
        {
            get { return TargetItemDataContext as PanelSettingsViewModel; }
        }

        /// <inheritdoc/>
        protected override bool IsDropAllowed()
        {
            var allowed = false;
            // Dropping an item onto itself is rejected before any type rule is checked.
            if (TargetItemDataContext == DragDropData.DataContext)
            {
                allowed = false;
            }
            else if (SourceIsSeries)
            {
                // A dragged series may target either another series or a panel.
                allowed = TargetIsSeries || TargetIsPanel;
            }
            else if (SourceIsAnnotation)
            {
                // annotations can't change panel
                allowed = TargetIsAnnotation && SourceAsAnnotation.ParentPanel == TargetAsAnnotation.ParentPanel;
            }
            else if (SourceIsPanel)
            {
                // Panels may only be reordered among panels.
                allowed = TargetIsPanel;
            }
            return allowed;
        }

        /// <summary>
        /// Finds parent element for the child that matches given condition
        /// </summary>
        /// <typeparam name="T">Type of the parent element</typeparam>
        /// <param name="child">Child element given</param>
        /// <param name="condition">Condition to set witch cast the search</param>
        /// <returns>Parent element if found, null otherwise</returns>
        protected static T TryFindParentWhere<T>(DependencyObject child, Predicate<T> condition) where T: DependencyObject
        {
            // This walks up one T at a time. The nearest ancestor of type T is tested, and if it
            // fails the condition the search resumes above it. The result is the first ancestor of
            // type T that passes, or null once the root is reached.
            var parent = TryFindParent<T>(child);
            if (parent == null)
            {
                return default(T);
            }
            else
            {
                if (condition(parent))
                {
                    return parent;
                }
                else
                {
                    return TryFindParentWhere<T>(parent, condition);
                }
            }
        }

        /// <summary>
        /// Returns the parent of this dependency object. 
        /// </summary>
        public static T TryFindParent<T>(DependencyObject child) where T : DependencyObject
        {
            // A null child ends the walk with null rather than passing null to
            // VisualTreeHelper.GetParent. The child itself is never returned, only a proper
            // ancestor.
            if (child == null) return default(T);

            //get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //we've reached the end of the tree
            if (parentObject == null) return default(T);

            //check if the parent matches the type we're looking for
            T parent = parentObject as T;
            if (parent != null)
                return parent;
            else
                return TryFindParent<T>(parentObject);
        }

        /// <inheritdoc/>
        protected override FrameworkElement GetTargetItem(DragEventArgs args)
        {
            // first look for the item 
            if (SourceIsSeries || SourceIsAnnotation)
            {
                // The predicate stops at the nearest container whose data is an item, a panel or
                // the whole chart structure. Pointing at a panel's own area, or at the space
                // around the panels, therefore still yields a container that the steps below
                // refine into an item container.
                var targetItem = TryFindParentWhere<ItemsControl>((DependencyObject)args.OriginalSource,
                    ic => ic.DataContext is ItemViewModel || ic.DataContext is PanelSettingsViewModel || ic.DataContext is ChartStructureControlViewModel
                    );
                if (targetItem != null)
                {
                    if (targetItem.DataContext is PanelSettingsViewModel) // if panel than look for if item was dragged to hist half (list of series) or the second half(overlays and scales)
                    {
                        // The code calls base.IsInFirstHalf directly, so the override's
                        // series-onto-panel shortcut cannot decide this split between the first
                        // and last child lists.
                        var target = (ItemsControl)GetFirstChild(targetItem);
                        if (base.IsInFirstHalf(target, args))
                        {
                            targetItem = target;
                        }
                        else
                        {
                            targetItem = (ItemsControl)GetLastChild(targetItem);
                        }
                    }
                    else if (targetItem.DataContext is ChartStructureControlViewModel) //if panels then select last panel's last target item
                    {
                        // There are two GetLastChild steps: first the last panel container, then
                        // that panel's last child list.
                        targetItem = (ItemsControl)GetLastChild((ItemsControl)GetLastChild(targetItem));
                    }
                }
                // After refinement, only containers whose data is an ItemViewModel count as
                // targets. A panel or chart container left unrefined yields null, meaning there is
                // no target.
                return targetItem != null && targetItem.DataContext is ItemViewModel ? targetItem : null;
            }
            // and if dragging panel
            else if (SourceIsPanel)
            {
                // Item containers are skipped here, so a panel dragged over a series resolves to
                // the panel that holds that series.
                var targetItem = TryFindParentWhere<ItemsControl>((DependencyObject)args.OriginalSource,
                    ic => ic.DataContext is PanelSettingsViewModel || ic.DataContext is ChartStructureControlViewModel);
                if (targetItem != null && targetItem.DataContext is ChartStructureControlViewModel)
                {
                    // Over the space of the whole structure, the last panel becomes the target.
                    targetItem = (ItemsControl)GetLastChild(targetItem);
                }
                // Any container that is not a panel, including a null result, means there is no
                // target.
                return targetItem!= null && targetItem.DataContext is PanelSettingsViewModel ? targetItem : null;
            }
            else
            {
                return null;
            }
        }

        /// <inheritdoc/>
        protected override bool HasVerticalOrientation(FrameworkElement itemContainer)
        {
            // Every container in this tree is reported as vertically oriented.
            return true;
        }

        /// <inheritdoc/>
        protected override bool IsInFirstHalf(FrameworkElement container, DragEventArgs args)
        {
            // A series dropped on a panel always counts as the first half, whatever the pointer
            // position.
            if (SourceIsSeries && TargetIsPanel)
            {
                return true;
            }
            else
            {
                return base.IsInFirstHalf(container, args);
            }
        }

        private static FrameworkElement GetFirstChild(ItemsControl parent)
        {
            // This returns the container generated for the first item. It is null when that
            // container has not been generated, and the casts at the call sites then also give
            // null.
            return (FrameworkElement)parent.ItemContainerGenerator.ContainerFromIndex(0);
        }

        private static FrameworkElement GetLastChild(ItemsControl parent)
        {
            // Count - 1 selects the last item; for example, with 3 items the container at index 2
            // is returned.
            return (FrameworkElement)parent.ItemContainerGenerator.ContainerFromIndex(parent.Items.Count - 1);
        }

        /// <inheritdoc/>
        protected override void DoDrop(DragEventArgs args)
        {
            if (SourceIsSeries && TargetIsSeries)
            {
                // The third argument tells the manager which half of the target container the
                // pointer was in when the drop happened.
                ChartSettingsManager.MoveSeriesToSeries(SourceAsSeries, TargetAsSeries, IsInFirstHalf(TargetItem, args));
            }
            else if (SourceIsAnnotation && TargetIsAnnotation)
            {
                ChartSettingsManager.MoveAnnotationToAnnotation(SourceAsAnnotation, TargetAsAnnotation, IsInFirstHalf(TargetItem, args));
            }
            else if (SourceIsPanel && TargetIsPanel)
            {
                ChartSettingsManager.MovePanelToPanel(SourceAsPanel, TargetAsPanel, IsInFirstHalf(TargetItem, args));
            }
            else
            {
                throw new InvalidOperationException($"Can't drop {DragDropData.DataContext} to {TargetItemDataContext}.");
            }
        }

        /// <inheritdoc/>
        protected override void OnDragEnter(DragEventArgs args)
        {
            base.OnDragEnter(args);
            // The outline is built after the base has handled the entry.
            CreatePanelOutlineAdorner();
        }

        /// <inheritdoc/>
        protected override void OnDragLeave(DragEventArgs args)
        {
            base.OnDragLeave(args);
            // Leaving the tree removes the outline, so it does not stay drawn after the drag moves
            // away.
            RemovePanelOutlineAdorner();
        }

        private void CreatePanelOutlineAdorner()
        {
            if (panelOutlineAdorner != null) return; // already created
            // Only item targets get an outline, and panel targets do not.
            if (TargetItemDataContext is ItemViewModel)
            {
                // This climbs from the target item to the ItemsControl whose data is a panel,
                // which is the panel containing the item.
                var panel = TryFindParentWhere<ItemsControl>(TargetItem, ic => ic.DataContext is PanelSettingsViewModel);
                if (panel != null) // if item is in panel
                {
                    // The adorner layer is taken from the first container of the base class's
                    // ItemsControl, while the rectangle itself is drawn around the panel.
                    var parent = (Visual)ItemsControl.ItemContainerGenerator.ContainerFromIndex(0);
                    var layer = AdornerLayer.GetAdornerLayer(parent);
                    panelOutlineAdorner = new RectangleAdorner(panel, layer, null, DragPanelOutline);
                }
            }
        }

        private void RemovePanelOutlineAdorner()
        {
            if (panelOutlineAdorner != null)
            {
                panelOutlineAdorner.Detach();
                // Resetting to null lets the next drag entry create a fresh outline.
                panelOutlineAdorner = null;
            }
        }
    }
}
