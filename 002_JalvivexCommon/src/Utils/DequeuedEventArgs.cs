/*
 * Carries the batch that BufferedQueue hands out in its Dequeued event; the list reference is
 * stored as given.
 */
using System;
using System.Collections.Generic;

namespace Jalvivex.Common.Utils
{
    public class DequeuedEventArgs<T> : EventArgs
    {
        private readonly IList<T> dequeued;

        public DequeuedEventArgs(IList<T> dequeued)
        {
            this.dequeued = dequeued;
        }

        public IList<T> Dequeued
        {
            get { return dequeued; }
        }
    }
}
