using System;
using System.Collections.Generic;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.CoordinateMgmt
{
    /// <summary>
    /// Points whose X coordinates are shared with other collections through a coordinate manager.
    /// Sharing a PointSync object keeps locking in one order.
    /// </summary>
    public interface IManageablePointCollection<TX> where TX : IComparable
    {
        event EventHandler<BeforePointAddedEventArgs<TX>> BeforePointAdded;
        event EventHandler<BeforePointsAddedEventArgs<TX>> BeforePointsAdded;
        /// <summary>
        /// Marks a coordinate as used by a point at the given index. Returns whether anything
        /// changed.
        /// </summary>
        bool EnsureCoordinate(TX coordinate, int pointIndex);
        /// <summary>
        /// Undoes EnsureCoordinate for the same coordinate and index.
        /// </summary>
        bool UnensureCoordinate(TX coordinate, int pointIndex);
        IList<TX> PointCoordinates { get; }
        object PointSync { get; }

        /// <summary>
        /// For the co-coordinated points sync object must be exactly the reference equal to avoid deadlocks.
        /// </summary>
        /// <param name="newSync">Point sync object. Must not be null</param>
        void SetPointSync(object newSync);

        /// <summary>
        /// Recreate private point synchronizer
        /// !!! It's an one-way operation. Use it only when you pretty sure that no use this object
        /// </summary>
        void ResetPointSync();

        /// <summary>
        /// Raised when all points are replaced, so the shared coordinates need rebuilding.
        /// </summary>
        event EventHandler PointsReset;
    }
}
