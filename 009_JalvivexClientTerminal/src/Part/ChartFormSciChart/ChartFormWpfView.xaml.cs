using System;
using Jalvivex.ClientTerminal.CustomControl.LinkerControl;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Templating;
using Jalvivex.ClientTerminal.Part.ChartOrderEntryControl;
using Jalvivex.ClientTerminal.Part.ChartOrderSettingsControl;
using Jalvivex.ClientTerminal.Part.ChartStructureControl;
using Jalvivex.ClientTerminal.Part.Settings.Common;
using Jalvivex.ClientTerminal.Part.TickerPanel;

namespace Jalvivex.ClientTerminal.Part.ChartFormSciChart
{
    /// <summary>
    /// The chart window: linker, ticker, interval and bar style on top, the chart structure and the
    /// drawing tools on the left, order entry on the right, the order line settings below and the
    /// chart in the middle.
    /// </summary>
    public partial class ChartFormWpfView : SettingsAwareWpfWindow, IChartFormView
    {
        public ChartFormWpfView()
        {
            InitializeComponent();
            // The zoom commands exist once the chart's template is applied; the zoom buttons bind them after this.
            ChartControl.ApplyTemplate();
        }

        public event EventHandler TopUpAccount;

        /// <summary>
        /// The intervals the interval box offers.
        /// </summary>
        public ChartFormWpfViewModel ViewModel { get; } = ChartFormWpfViewModel.Create();

        public TickerPanelWpfView TickerPanelView => TickerPanel;

        public SciChartViewWithControls ChartControlView => ChartControl;

        public ChartStructureControlView ChartStructureControlView => ChartStructure;

        public ChartOrderEntryView ChartOrderEntryView => ChartOrderEntry;

        public ChartOrderSettingsView ChartOrderSettingsView => ChartOrderSettings;

        public void ApplySettings(ChartFormSettings settings)
        {
            base.ApplySettings(settings.WindowSettings);
        }

        /// <summary>
        /// The window binds to the model, which shows and hides its side panels.
        /// </summary>
        public void Attach(ChartFormModel model)
        {
            DataContext = model;
        }

        public ILinkerControlView GetLinkerControlView() => LinkerControlView;

        void IWindowOperations.Close()
        {
            Close();
        }

        event EventHandler IWindowOperations.Activated
        {
            add { Activated += value; }
            remove { Activated -= value; }
        }
    }
}
