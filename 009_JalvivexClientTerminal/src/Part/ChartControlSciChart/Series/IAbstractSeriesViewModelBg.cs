/*
 * Bg side of a series view model. SubscribeForData is a plain call, while point updates, the
 * initial data snapshot and snapshot cancellation go through IsAsync members. TDataPoint is
 * contravariant, so an implementation for a general point type can be used where a more specific
 * one is expected.
 */
using System;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.Generic.Provider.Request;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series
{
    public interface IAbstractSeriesViewModelBg<TX, in TDataPoint>
        where TX : IComparable
        where TDataPoint : IDataPoint<TX>
    {
        void SubscribeForData();

        [IsAsync]
        void PointUpdateHandler(IPointUpdateData<TX, TDataPoint> pointData);

        [IsAsync]
        void RetrieveDataSnapshot(IDataResult<TX, TDataPoint> initialData);

        [IsAsync]
        void SnapshotRequestCanceled();
    }
}
