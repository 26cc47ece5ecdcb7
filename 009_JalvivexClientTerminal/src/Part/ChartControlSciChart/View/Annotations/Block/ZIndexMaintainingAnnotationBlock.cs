/*
 * Keeps each annotation's WPF Panel z-index equal to a fixed offset plus its position in the
 * block's collection, so collection order decides drawing order. The constructor subscribes to the
 * collection's change events, and every add, replace, remove, move or reset renumbers items from
 * the first affected position to the end.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Block
{
    /// <summary>
    /// Defines annotation block that should maintain Z-index of all the children elements
    /// </summary>
    public class ZIndexMaintainingAnnotationBlock: AnnotationBlock
    {
        private readonly int zIndexOffset;

        public ZIndexMaintainingAnnotationBlock(int zIndexOffset)
        {
            this.zIndexOffset = zIndexOffset;
            ItemCollection.CollectionChanged += OnItemCollectionCollectionChanged;
        }

        private static void SetZIndex(IAnnotationViewModel viewModel, int zIndex)
        {
            // Only UIElements can carry Panel.ZIndex, so any other annotation makes the change
            // handler throw.
            var uiElement = viewModel.Annotation as UIElement;
            if (uiElement == null)
            {
                throw new InvalidOperationException("Annotation of type " + viewModel.Annotation.GetType().Name + " is not a UI element");
            }
            Panel.SetZIndex(uiElement, zIndex);
        }

        private void OnItemCollectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            int startingIndex;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Replace:
                    startingIndex = e.NewStartingIndex;
                    break;
                case NotifyCollectionChangedAction.Remove:
                    startingIndex = e.OldStartingIndex;
                    break;
                case NotifyCollectionChangedAction.Move:
                    // A move shifts every item between the old and new positions, so renumbering
                    // starts at the lower one; e.g. with offset 100, an item moved from 4 to 1
                    // renumbers position 1 onward as 101, 102 and so on.
                    startingIndex = Math.Min(e.NewStartingIndex, e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    startingIndex = 0;
                    break;
                default:
                    throw new InvalidOperationException("Unsupported collection change type " + e.Action);
            }

            for (var i = startingIndex; i < ItemCollection.Count; i++)
            {
                SetZIndex(ItemCollection[i], zIndexOffset + i);
            }
        }

    }
}
