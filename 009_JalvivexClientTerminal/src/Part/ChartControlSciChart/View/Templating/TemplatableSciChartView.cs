/*
 * Connects the chart view to its control template. On each template application it fetches the
 * named parts and binds the items control to the view model's Panels. It also reports every chart
 * surface loaded into a panel, and the overview when it loads, to the view model. The items
 * control and the items panel are required and throw when missing, while the overview part is
 * optional. The items control's ItemLoaded event and the overview's OverviewLoaded event are the
 * only paths by which surfaces reach the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Jalvivex.ClientTerminal.Framework.Wpf;
using Jalvivex.ClientTerminal.Framework.Wpf.Controls;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils;
using Jalvivex.Common.Utils;

using SciChart.Charting.Visuals;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Templating
{
    [TemplatePart(Name = ItemsControlName, Type = typeof(ResizableItemsControl))]
    [TemplatePart(Name = ItemsPanelName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = OverviewName, Type = typeof(OverviewToggler))]
    public class TemplatableSciChartView : TemplatableSciChartViewBackend
    {
        private const string ItemsControlName = "PART_ItemsControl";
        private const string ItemsPanelName = "PART_ItemsPanel";
        private const string OverviewName = "PART_Overview";
        private ResizableItemsControl itemsControl;
        private FrameworkElement itemsPanel;
        private OverviewToggler overview;

        protected ResizableItemsControl ItemsControl
        {
            get { return itemsControl; }
        }

        protected FrameworkElement ItemsPanel
        {
            get { return itemsPanel; }
        }

        /// <summary>
        /// Handlers are first detached from the parts of any earlier template, so that applying a
        /// template again does not leave the view subscribed to old elements.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (itemsControl != null)
            {
                itemsControl.ItemLoaded -= this.OnItemsControlItemLoaded;
            }
            if (overview != null)
            {
                overview.OverviewLoaded -= this.OnOverviewLoaded;
            }

            base.OnApplyTemplate();

            itemsControl = this.GetTemplateChild(ItemsControlName) as ResizableItemsControl;
            if (itemsControl == null)
            {
                throw new InvalidOperationException("Control template should have the part named "
                    + ItemsControlName + " of type " + typeof(ResizableItemsControl));
            }

            itemsControl.ItemLoaded += this.OnItemsControlItemLoaded;

            // Only the first items control found becomes the panel container; after a template is
            // reapplied the view model keeps the earlier one.
            if (!this.ViewModel.HasPanelContainer)
            {
                ViewModel.PanelContainer = itemsControl;
            }

            // The binding path comes from a lambda instead of a string literal, and its source is
            // the view model itself instead of the DataContext.
            itemsControl.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, new Binding
            {
                Source = this.ViewModel,
                Path = new PropertyPath(Property.InfoFor(
                    () => this.ViewModel.Panels))
            });

            itemsPanel = this.GetTemplateChild(ItemsPanelName) as FrameworkElement;
            if (itemsPanel == null)
            {
                itemsPanel = itemsControl;
                throw new InvalidOperationException("No items panel in the template.");
            }

            // A template without the overview part is accepted and simply leaves OnOverviewLoaded
            // unsubscribed.
            overview = this.GetTemplateChild(OverviewName) as OverviewToggler;
            if (overview != null)
            {
                overview.OverviewLoaded += this.OnOverviewLoaded;
            }
        }

        private void OnOverviewLoaded(object sender, OverviewLoadedEventArgs e)
        {
            this.ViewModel.OnOverviewLoaded(e.Overview);
        }

        /// <summary>
        /// A loaded item may be the surface itself or may hold one deeper in its visual tree. An
        /// item with neither throws, so every panel template must contain a SciChartSurface.
        /// </summary>
        private void OnItemsControlItemLoaded(object sender, ItemLoadedEventArgs e)
        {
            var surface = e.ItemView as SciChartSurface;
            if (surface == null)
            {
                surface = VisualChildrenHelper.FindChild<SciChartSurface>(e.ItemView);
            }
            if (surface == null)
            {
                throw new InvalidOperationException("No " + typeof(SciChartSurface).Name +
                                                    " in the loaded chart panel item.");
            }
            this.ViewModel.OnChartLoaded(surface);
        }

        #region Disposing

        /// <summary>
        /// The overview is disposed before the base class so that it is released while the view is
        /// still intact.
        /// </summary>
        public override void Dispose()
        {
            if (overview != null)
            {
                overview.Dispose();
            }
            base.Dispose();
        }

        #endregion
    }
}
