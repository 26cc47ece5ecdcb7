/*
 * Chart view contract: attach a presenter, apply frontend chart settings, expose its
 * SciChartViewModel, and be disposed.
 */
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Models;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View
{
    public interface ISciChartView : System.IDisposable
    {
        void Attach(IChartControlPresenter presenter);
        void ApplySettings(IChartSettingsFrontend settings);
        SciChartViewModel ViewModel { get; }
    }
}
