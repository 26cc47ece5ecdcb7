/*
 * Fixes the series view model to DateTime x coordinates and adds an integer BarTimeFrame.
 * IManageablePointCollection<DateTime> is already inherited through ISeriesViewModel<DateTime>, so
 * the second base adds no members.
 */
using System;
using System.Windows;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.Generic.Provider.Request;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.CoordinateMgmt;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Settings;
using SciChart.Charting.Common.Extensions;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Visuals.RenderableSeries;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series
{
    public interface ISeriesViewModel : ISeriesViewModel<DateTime>, IManageablePointCollection<DateTime>
    {
        int BarTimeFrame { get; }
    }
}
