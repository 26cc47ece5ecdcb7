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
    /// Behavior that allows a series to be dropped onto it in order to move the series to a new panel
    /// </summary>
    public class SettingsNewPanelDropTargetBehavior : BaseDropTargetBehavior
    {
        /// <summary>
        /// Dependency property for <see cref="ChartSettingsManager"/>
        /// </summary>
        public static readonly DependencyProperty ChartSettingsManagerProperty =
            DependencyProperty.RegisterAttached("ChartSettingsManager", typeof(IChartSettingsManager), typeof(SettingsNewPanelDropTargetBehavior), new PropertyMetadata());

        /// <summary>
        /// Dependency property for <see cref="DragPanelOutline"/>
        /// </summary>
        public static readonly DependencyProperty DragPanelOutlineProperty =
            DependencyProperty.RegisterAttached("DragPanelOutline", typeof(Pen), typeof(SettingsNewPanelDropTargetBehavior), new PropertyMetadata(new Pen(Brushes.Black, 1)));

        /// <summary>
        /// Exists only between drag enter and drag leave; null the rest of the time.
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

        /// <inheritdoc/>
        protected override bool IsDropAllowed()
        {
            // Only series can move to a new panel; annotations and panels are refused.
            return DragDropData.DataContext is SeriesSettingsViewModel;
        }

        /// <inheritdoc/>
        protected override void DoDrop(DragEventArgs args)
        {
            // The cast holds because IsDropAllowed admitted only series.
            ChartSettingsManager.MoveSeriesToNewPanel((SeriesSettingsViewModel)DragDropData.DataContext);
        }

        /// <inheritdoc/>
        protected override void OnDragEnter(DragEventArgs args)
        {
            base.OnDragEnter(args);
            // The whole associated element is outlined while a series hovers over it.
            CreatePanelOutlineAdorner();
        }

        /// <inheritdoc/>
        protected override void OnDragLeave(DragEventArgs args)
        {
            base.OnDragLeave(args);
            RemovePanelOutlineAdorner();
        }

        private void CreatePanelOutlineAdorner()
        {
            // Repeated enters without a leave reuse the existing outline instead of adding
            // another.
            if (panelOutlineAdorner == null)
            {
                // GetAdornerLayer returns null if the element has no adorner layer above it.
                var layer = AdornerLayer.GetAdornerLayer(AssociatedObject);
                panelOutlineAdorner = new RectangleAdorner(AssociatedObject, layer, null, DragPanelOutline);
            }
        }

        private void RemovePanelOutlineAdorner()
        {
            if (panelOutlineAdorner != null)
            {
                panelOutlineAdorner.Detach();
                // Cleared so the next drag enter creates a new adorner.
                panelOutlineAdorner = null;
            }
        }
    }
}
