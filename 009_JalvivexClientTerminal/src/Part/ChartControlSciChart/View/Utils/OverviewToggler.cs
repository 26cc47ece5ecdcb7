using System;
using System.Windows;
using System.Windows.Controls;
using JetBrains.Annotations;
using SciChart.Charting.Visuals;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils
{
    /// <summary>
    /// Hosts a SciChartOverview from its template and reports when it is loaded.
    /// </summary>
    [TemplatePart(Name = "PART_Overview", Type = typeof (SciChartOverview))]
    public class OverviewToggler : Control, IDisposable
    {
        public static readonly DependencyProperty ShowOverviewProperty = DependencyProperty.Register(
            "ShowOverview", typeof (bool), typeof (OverviewToggler), new PropertyMetadata(false));

        private const string OverviewName = "PART_Overview";
        private SciChartOverview overview;

        /// <summary>Toggles the SciChartOverview between hidden and visible</summary>
        /// <remarks>Set the <see cref="ShowOverview" /> to True to show the SciChartOverview</remarks>
        [UsedImplicitly]
        public bool ShowOverview
        {
            get { return (bool) GetValue(ShowOverviewProperty); }
            set { SetValue(ShowOverviewProperty, value); }
        }

        /// <summary> When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks. </summary>
        public override void OnApplyTemplate()
        {
            // The handler is removed from the old overview before the template is reapplied, so a
            // replaced template neither fires twice nor keeps the old overview alive.
            if (overview != null)
            {
                overview.Loaded -= OnOverviewLoaded;
            }
            base.OnApplyTemplate();
            overview = GetTemplateChild(OverviewName) as SciChartOverview;
            // A template without PART_Overview is allowed; the control then never raises
            // OverviewLoaded.
            if (overview == null)
            {
                return;
            }
            overview.Loaded += OnOverviewLoaded;
        }

        /// <summary>Notifies someone when the overview has been loaded.</summary>
        public event EventHandler<OverviewLoadedEventArgs> OverviewLoaded;

        protected virtual void OnOverviewLoaded(OverviewLoadedEventArgs e)
        {
            EventHandler<OverviewLoadedEventArgs> handler = OverviewLoaded;
            if (handler != null) handler(this, e);
        }

        private void OnOverviewLoaded(object sender, RoutedEventArgs e)
        {
            // The sender is the overview the handler was attached to, so the cast holds.
            OnOverviewLoaded(new OverviewLoadedEventArgs((SciChartOverview) sender));
        }

        /// <summary>
        /// Disposes the overview only when it implements IDisposable; the control stays usable
        /// after the call.
        /// </summary>
        public void Dispose()
        {
            var disposable = overview as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }

    public class OverviewLoadedEventArgs : EventArgs
    {
        private readonly SciChartOverview overview;

        public OverviewLoadedEventArgs(SciChartOverview overview)
        {
            this.overview = overview;
        }

        public SciChartOverview Overview
        {
            get { return overview; }
        }
    }
}
