/*
 * Keeps one sorted list of distinct X coordinates shared by every registered point collection, so
 * that all collections hold points at the same X positions. Before a collection adds a point, it
 * raises an event that the manager handles with the point and the index it will take. The manager
 * then adds that collection as an owner of a matching coordinate, or inserts a new coordinate and
 * tells every other collection to ensure a point there. When the new X lies beyond coordinates the
 * sender lacks, the manager hands those skipped X values back through InsertGap. Coordinates left
 * with no owner are dropped, and the other collections are told to unensure them. A single lock
 * object guards both the collection list and the coordinate list.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Data.Generic.Points;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.CoordinateMgmt
{
    /// <summary>
    /// Raised by a collection before it adds a batch of points; PointFutureIndex is where the first
    /// point of the batch will go.
    /// </summary>
    public class BeforePointsAddedEventArgs<TX> : EventArgs where TX : IComparable
    {
        private readonly IList<IDataPoint<TX>> points;
        private readonly int pointFutureIndex;

        public BeforePointsAddedEventArgs(IList<IDataPoint<TX>> points, int pointFutureIndex)
        {
            this.points = points;
            this.pointFutureIndex = pointFutureIndex;
        }

        public IList<IDataPoint<TX>> Points
        {
            get { return points; }
        }

        public int PointFutureIndex
        {
            get { return pointFutureIndex; }
        }

        /// <summary>
        /// Left null when no gap was found; otherwise the manager sets it to the shared X values
        /// the sender lacks before its new points, in ascending order.
        /// </summary>
        public TX[] InsertGap { get; set; }
    }

    /// <summary>
    /// Single-point form of the batch arguments, handled through the same AddNewPoint logic.
    /// </summary>
    public class BeforePointAddedEventArgs<TX> : EventArgs where TX : IComparable
    {
        private readonly IDataPoint<TX> point;
        private readonly int pointFutureIndex;

        public BeforePointAddedEventArgs(IDataPoint<TX> point, int pointFutureIndex)
        {
            this.point = point;
            this.pointFutureIndex = pointFutureIndex;
        }

        public IDataPoint<TX> Point
        {
            get { return point; }
        }

        public int PointFutureIndex
        {
            get { return pointFutureIndex; }
        }

        public TX[] InsertGap { get; set; }
    }

    public class PointCoordinateManager<TX> : IPointCoordinateManager<TX>, IDisposable where TX : IComparable
    {
        /// <summary>
        /// The constructor points this at coordinateSync, so both names are one lock. A nested lock
        /// re-enters the same monitor, so the two can never be taken in opposite orders.
        /// </summary>
        private readonly object collectionSync;
        private readonly object coordinateSync = new object();

        private readonly IList<IManageablePointCollection<TX>> collections =
            new List<IManageablePointCollection<TX>>(4);
        /// <summary>
        /// Ascending, duplicate-free X values, each with the set of collections owning a point
        /// there. RemoveCollectionCoordinates replaces this list with a new one, so a reader should
        /// hold SyncRoot across Count and indexer calls.
        /// </summary>
        private IList<CoordinateValueRecord> coordinates = new List<CoordinateValueRecord>(128);

        public PointCoordinateManager()
        {
            collectionSync = coordinateSync;
        }

        /// <summary>
        /// The collection gets coordinateSync as its point lock, so its own point changes serialize
        /// with this manager. Points it already holds are not read here; only later additions enter
        /// the shared list.
        /// </summary>
        public void Register(IManageablePointCollection<TX> collection)
        {
            lock (collectionSync)
            {
                collection.BeforePointAdded += OnCollectionBeforePointAdded;
                collection.BeforePointsAdded += OnCollectionBeforePointsAdded;
                collection.SetPointSync(coordinateSync);
                collections.Add(collection);
            }
        }

        /// <summary>
        /// The collection leaves the list before its coordinates are removed, so it is not itself
        /// sent unensure calls for X values it no longer manages.
        /// </summary>
        public void Unregister(IManageablePointCollection<TX> collection)
        {
            lock (collectionSync)
            {
                collection.BeforePointAdded -= OnCollectionBeforePointAdded;
                collection.BeforePointsAdded -= OnCollectionBeforePointsAdded;
                collection.ResetPointSync();
                collections.Remove(collection);
                RemoveCollectionCoordinates(collection);
            }
        }

        public int Count
        {
            get { return coordinates.Count; }
        }

        public TX this[int index]
        {
            get { return coordinates[index].Coordinate; }
        }

        /// <summary>
        /// The same object collections receive through SetPointSync.
        /// </summary>
        public object SyncRoot
        {
            get { return coordinateSync; }
        }

        /// <summary>
        /// Removes the given owner from every record and drops the records that become ownerless.
        /// The other collections are then told to unensure each dropped X. For example, with
        /// coordinates [1,2,3] where only this collection owns 2, the list becomes [1,3] and the
        /// others get UnensureCoordinate(2, 1).
        /// </summary>
        private void RemoveCollectionCoordinates(object collection)
        {
            var removedCoordinatesInfo = new List<CoordinateIndexRecord>();
            lock (coordinateSync)
            {
                for (var i = 0; i < coordinates.Count; i++)
                {
                    var record = coordinates[i];
                    if (record.RemoveOwner(collection))
                    {
                        removedCoordinatesInfo.Add(new CoordinateIndexRecord(record.Coordinate, i));
                    }
                }
                if (removedCoordinatesInfo.Count == 0)
                {
                    return;
                }

                // The 128 extra slots leave room for later inserts without an early regrow.
                var newCoordinates = new List<CoordinateValueRecord>(coordinates.Count -
                                                                    removedCoordinatesInfo.Count + 128);
                foreach (var record in coordinates)
                {
                    if (!record.HasNoOwners)
                    {
                        newCoordinates.Add(record);
                    }
                }
                coordinates = newCoordinates;
                lock (collectionSync)
                {
                    foreach (var managedCollection in collections)
                    {
                        if (managedCollection == collection)
                        {
                            continue;
                        }

                        // Indices are positions in the old list, so removal goes from the highest
                        // index down. With dropped indices 1 and 3, removing 3 first leaves index
                        // 1 unchanged, while removing 1 first would shift the old index 3 to 2.
                        for (var i = removedCoordinatesInfo.Count - 1; i >= 0; i--)
                        {
                            var info = removedCoordinatesInfo[i];
                            UnensureCollectionCoordinate(managedCollection, info.Coordinate,
                                                         info.Index);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops every coordinate the sender owns before placing the batch, so X values only the
        /// sender held are unensured in the other collections before being added again.
        /// </summary>
        private void OnCollectionBeforePointsAdded(object sender, BeforePointsAddedEventArgs<TX> e)
        {
            RemoveCollectionCoordinates(sender);
            lock (coordinateSync)
            {
                var gap = new List<TX>();
                for (var i = 0; i < e.Points.Count; i++)
                {
                    var point = e.Points[i];
                    // Each earlier point and each gap value the sender will insert moves the next
                    // point right. With PointFutureIndex 0 and coordinates [1,2,3], adding X=3
                    // returns gap [1,2], so the next point is placed at 0 + 1 + 2 = 3 and gets
                    // appended.
                    var newGap = AddNewPoint(sender, point.X, e.PointFutureIndex + i + gap.Count);
                    if (newGap != null && newGap.Count > 0)
                    {
                        gap.AddRange(newGap);
                    }
                }
                if (gap.Count > 0)
                {
                    e.InsertGap = gap.ToArray();
                }
            }

            
        }

        private void OnCollectionBeforePointAdded(object sender, BeforePointAddedEventArgs<TX> e)
        {
            lock (coordinateSync)
            {
                var newGap = AddNewPoint(sender, e.Point.X, e.PointFutureIndex);
                if (newGap != null && newGap.Count > 0)
                {
                    e.InsertGap = newGap.ToArray();
                }
            }
            
        }

        /// <summary>
        /// Places x for the sender at futureIndex and returns the shared X values skipped over, or
        /// null. A futureIndex equal to Count appends. Past Count it throws. If x equals the
        /// coordinate at futureIndex, the sender becomes an owner. If x is smaller, a new
        /// coordinate is inserted there. If x is larger, the code walks forward collecting the gap.
        /// </summary>
        private List<TX> AddNewPoint(object sender, TX x, int futureIndex)
        {
            if (futureIndex >= coordinates.Count)
            {
                if (futureIndex > coordinates.Count)
                {
                    throw new InvalidOperationException(
                        "Adding the point with index which is greater than the number of the points already in the hash (" +
                        coordinates.Count +
                        ") is not supported. You may want to check PointAdded event implementation.");
                }
                AddNewCoordinate(sender, x);
                return null;
            }

            var futureIndexRecord = coordinates[futureIndex];
            var comparisonResult = x.CompareTo(futureIndexRecord.Coordinate);
            if (comparisonResult == 0)
            {
                futureIndexRecord.AddOwner(sender);
                return null;
            }

            if (comparisonResult < 0)
            {
                InsertNewCoordinate(sender, futureIndex, x);
                return null;
            }

            // Collects coordinates below x starting at futureIndex. With coordinates [1,2,5] and
            // x=4 at index 0, the gap becomes [1,2] and x is inserted at index 2, giving
            // [1,2,4,5].
            var gap = new List<TX>();

            //if the new point needs to be inserted further
            while (futureIndex + gap.Count < coordinates.Count &&
                   x.CompareTo(coordinates[futureIndex + gap.Count].Coordinate) > 0)
            {
                gap.Add(coordinates[futureIndex + gap.Count].Coordinate);
            }

            if (futureIndex + gap.Count >= coordinates.Count)
            {
                AddNewCoordinate(sender, x);
                return gap;
            }

            var nextRecord = coordinates[futureIndex + gap.Count];
            var result = x.CompareTo(nextRecord.Coordinate);
            // The loop above stops only at the end of the list or at a coordinate not below x, so
            // this branch cannot be reached through it.
            if (result > 0)
            {
                throw new InvalidOperationException(
                    "Unsupported condition, there's bug somewhere because the loop has exited prematurely.");
            }
            if (result < 0)
            {
                InsertNewCoordinate(sender, futureIndex + gap.Count, x);
                return gap;
            }
            nextRecord.AddOwner(sender);
            return gap;
        }

        private void AddNewCoordinate(object sender, TX coordinate)
        {
            InsertNewCoordinate(sender, coordinates.Count, coordinate);
        }

        /// <summary>
        /// Inserts a record owned by the sender, then asks every other collection to ensure a point
        /// at that X and index.
        /// </summary>
        private void InsertNewCoordinate(object sender, int pointIndex, TX coordinate)
        {
            // Only an append is compared with its neighbour; an equal previous value means the
            // same X would appear twice.
            if (pointIndex == coordinates.Count && pointIndex > 0)
            {
                var prev = coordinates[pointIndex - 1].Coordinate;
                if (prev.Equals(coordinate))
                {
                    throw new InvalidOperationException("Added the coordxinate " + coordinate +
                                                        " twice with indicies " + (pointIndex - 1) + " and " + pointIndex);
                }
            }
            coordinates.Insert(pointIndex, new CoordinateValueRecord(coordinate, sender));
            lock (collectionSync)
            {
                foreach (var collection in collections)
                {
                    // The sender is skipped because it is adding the point itself.
                    if (collection == sender)
                    {
                        continue;
                    }
                    EnsureCollectionCoordinate(collection, coordinate, pointIndex);
                }   
            }
            
        }

        private static void EnsureCollectionCoordinate(IManageablePointCollection<TX> collection, TX pointX,
                                                       int pointIndex)
        {
            collection.EnsureCoordinate(pointX, pointIndex);
        }

        private static void UnensureCollectionCoordinate(IManageablePointCollection<TX> collection, TX pointX,
                                                         int pointIndex)
        {
            collection.UnensureCoordinate(pointX, pointIndex);
        }

        /// <summary>
        /// One shared X value together with the set of collections that have a point at it. Since
        /// owners is a set, adding the same owner twice has no effect.
        /// </summary>
        private class CoordinateValueRecord
        {
            private readonly TX coordinate;
            private readonly ISet<object> owners = new HashSet<object>();

            public CoordinateValueRecord(TX coordinate, object firstOwner)
            {
                this.coordinate = coordinate;
                owners.Add(firstOwner);
            }

            public TX Coordinate
            {
                get { return coordinate; }
            }

            public void AddOwner(object owner)
            {
                owners.Add(owner);
            }

            /// <summary>
            /// Returns true when the record is left without owners, whether or not this owner was
            /// in the set.
            /// </summary>
            public bool RemoveOwner(object owner)
            {
                owners.Remove(owner);
                return HasNoOwners;
            }

            public bool HasNoOwners
            {
                get { return owners.Count == 0; }
            }

			public override string ToString()
			{
				return coordinate + ", owners: " + owners.Count;
			}
        }

        /// <summary>
        /// Pairs a dropped X with its index in the list as it was before removal.
        /// </summary>
        private struct CoordinateIndexRecord
        {
            private readonly TX coordinate;
            private readonly int index;

            public CoordinateIndexRecord(TX coordinate, int index)
            {
                this.coordinate = coordinate;
                this.index = index;
            }

            public int Index
            {
                get { return index; }
            }

            public TX Coordinate
            {
                get { return coordinate; }
            }

            public override string ToString()
            {
                return coordinate + ", index = " + index;
            }
        }

        #region IDisposable

        /// <summary>
        /// Detaches from every collection and returns their point locks, but leaves the coordinate
        /// list as it is.
        /// </summary>
        public void Dispose()
        {
            lock (collectionSync)
            {
                foreach (var managedCollection in collections)
                {
                    managedCollection.BeforePointAdded -= OnCollectionBeforePointAdded;
                    managedCollection.BeforePointsAdded -= OnCollectionBeforePointsAdded;
                    managedCollection.ResetPointSync();
                }
                collections.Clear();
            }
        }

        #endregion
    }
}
