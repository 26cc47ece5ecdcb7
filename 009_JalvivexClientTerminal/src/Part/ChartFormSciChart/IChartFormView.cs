/*
 * Chart window view that is also an activatable view and a hotkey source. It exposes its child
 * views: ticker panel, chart with controls, chart structure, order entry and order settings. It
 * takes settings through ApplySettings and its model through Attach, hands out its linker control
 * view, and raises TopUpAccount.
 */
using System;
using System.Windows.Forms;
using Jalvivex.ClientTerminal.CustomControl.LinkerControl;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Templating;
using Jalvivex.ClientTerminal.Part.ChartOrderEntryControl;
using Jalvivex.ClientTerminal.Part.ChartOrderSettingsControl;
using Jalvivex.ClientTerminal.Part.ChartStructureControl;
using Jalvivex.ClientTerminal.Part.TickerPanel;

namespace Jalvivex.ClientTerminal.Part.ChartFormSciChart
{
    public interface IChartFormView : IWindowView,
                                      IActivatableView,
                                      IHotkeySource
    {
        event EventHandler TopUpAccount;

        TickerPanelWpfView TickerPanelView { get; }

        SciChartViewWithControls ChartControlView { get; }

        ChartStructureControlView ChartStructureControlView { get; }

        ChartOrderEntryView ChartOrderEntryView { get; }

        ChartOrderSettingsView ChartOrderSettingsView { get; }
        /// <summary>
        /// Takes the concrete ChartFormSettings class, not one of the settings interfaces.
        /// </summary>
        void ApplySettings(ChartFormSettings settings);
        void Attach(ChartFormModel model);

        ILinkerControlView GetLinkerControlView();
    }
}
