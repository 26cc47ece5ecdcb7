/*
 * Gathers items from callers and hands them over in batches. The constructor gives SwapBuffers and
 * bufferIntervalMs to a Pulser and starts it. SwapBuffers swaps in a fresh list under a spin lock
 * and raises Dequeued with the old list. Enqueue, Length and Clear take the same spin lock, so
 * each one works on whichever list is current at that moment.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Jalvivex.Common.Utils
{
    public class BufferedQueue<T> : IDisposable
    {
        /// <summary>
        /// Sets the capacity of each new list relative to recent traffic: 100 enqueues since the
        /// last swap give a list with capacity 120.
        /// </summary>
        private const double NewQueueLengthFactor = 1.2;

        private readonly Pulser pulser;
        private SpinLock spinlock;

        /// <summary>
        /// This count is changed outside the lock, so it is only an estimate and serves only to
        /// size the next list.
        /// </summary>
        private int currentRoughLength;
        private IList<T> currentBuffer = new List<T>();


        public BufferedQueue(int bufferIntervalMs)
        {
            pulser = new Pulser(SwapBuffers, bufferIntervalMs, false);
            pulser.Start(false);
        }

        public void Enqueue(T value)
        {
            currentRoughLength++;

            var lockTaken = false;
            try
            {
                spinlock.Enter(ref lockTaken);
                currentBuffer.Add(value);
            }
            finally
            {
                if (lockTaken)
                    spinlock.Exit(false);
            }
        }

        public int Length
        {
            get
            {
                var lockTaken = false;
                try
                {
                    spinlock.Enter(ref lockTaken);
                    return currentBuffer.Count;
                }
                finally
                {
                    if (lockTaken)
                        spinlock.Exit(false);
                }
            }
        }

        private void SwapBuffers()
        {
            IList<T> oldBuffer;
            // The cast truncates, so 7 items give a capacity of 8.
            var nextBuffer = new List<T>((int) (currentRoughLength*NewQueueLengthFactor));
            currentRoughLength = 0;

            var lockTaken = false;
            try
            {
                spinlock.Enter(ref lockTaken);
                oldBuffer = currentBuffer;
                currentBuffer = nextBuffer;
            }
            finally
            {
                if (lockTaken)
                    spinlock.Exit(false);
            }

            // An empty batch raises no event.
            if (oldBuffer.Count > 0)
                RaiseDequeued(oldBuffer);
        }

        private void RaiseDequeued(IList<T> oldBuffer)
        {
            Dequeued.Raise(this, new DequeuedEventArgs<T>(oldBuffer));
        }

        public event EventHandler<DequeuedEventArgs<T>> Dequeued;

        #region IDisposable Members

        public void Dispose()
        {
            pulser.Dispose();
        }

        #endregion

        public void Clear()
        {
            var lockTaken = false;
            try
            {
                spinlock.Enter(ref lockTaken);
                // Clear drops items not yet handed to Dequeued, but it leaves currentRoughLength
                // as it is.
                currentBuffer.Clear();
            }
            finally
            {
                if (lockTaken)
                    spinlock.Exit(false);
            }
        }
    }
}
