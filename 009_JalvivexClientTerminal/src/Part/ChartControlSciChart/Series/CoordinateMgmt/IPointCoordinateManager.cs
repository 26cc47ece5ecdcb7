/*
 * Disposable registry of point collections over coordinate type TX, with a counted, indexed
 * coordinate view and a SyncRoot object.
 */
using System;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.CoordinateMgmt
{
    public interface IPointCoordinateManager<TX> : IDisposable where TX : IComparable
    {
        void Register(IManageablePointCollection<TX> collection);
        void Unregister(IManageablePointCollection<TX> collection);
        int Count { get; }
        TX this[int index] { get; }
        object SyncRoot { get; }
    }
}
