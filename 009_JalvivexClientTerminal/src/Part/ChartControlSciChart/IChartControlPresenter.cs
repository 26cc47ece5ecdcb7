/*
 * Chart control presenter exposing what chart parts work with: a series provider, a user-created
 * annotation provider, and symbol, time and IToutService services. All five members are get-only,
 * so callers can read them but not replace them.
 */
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Users;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.Common.Time;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using SciChart.Charting.Visuals.Axes;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart
{
    public interface IChartControlPresenter
    {
        Series.ISeriesProvider SeriesProvider { get; }
        View.Annotations.UserCreated.IAnnotationProvider AnnotationProvider { get; }
        ISymbolsService SymbolsService { get; }
        ITimeService TimeService { get; }
        IToutService ToutService { get; }
 }
}
