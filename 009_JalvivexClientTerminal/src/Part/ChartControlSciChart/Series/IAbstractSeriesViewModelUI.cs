/*
 * Ui side of a series view model with one hook, OnBeforeClearDataSeries; TDataPoint is
 * contravariant as on the Bg side.
 */
using System;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series
{
    public interface IAbstractSeriesViewModelUI<TX, in TDataPoint>
        where TX : IComparable
        where TDataPoint : IDataPoint<TX>
    {
        void OnBeforeClearDataSeries();
    }
}
