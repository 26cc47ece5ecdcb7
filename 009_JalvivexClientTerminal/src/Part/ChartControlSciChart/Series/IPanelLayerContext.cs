/*
 * Change-notifying chart panel context for series. It gives panel and chart settings, a dispatcher
 * provider, the current mouse interaction mode, and an IsDisposing flag.
 */
using System.ComponentModel;
using Jalvivex.ClientApi.Users;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View;
using SciChart.Charting.Visuals;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series
{
    public interface IPanelLayerContext : INotifyPropertyChanged
    {
        IPanelSettings PanelSettings { get; }
        IChartSettingsFrontend ChartSettings { get; }
        IDispatcherProvider Dispatcher { get; }
        View.ChartMouseInteractionMode MouseInteractionMode { get; }
        bool IsDisposing { get; }
    }
}
