using System;
using System.Collections.Generic;
using System.Threading;

namespace Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers
{
    /// <summary>
    /// Hands out pooled resources. A free one is reused; otherwise the factory is asked for a new
    /// one, and when it returns null (pool full) the caller waits until an item is given back.
    /// </summary>
    public sealed class ResourcePool<T> where T : class
    {
        private readonly Func<ResourcePool<T>, T> factory;
        private readonly Stack<T> free = new Stack<T>();
        private int count;

        public ResourcePool(Func<ResourcePool<T>, T> factory)
        {
            this.factory = factory;
        }

        /// <summary>
        /// Number of resources created so far, free or in use.
        /// </summary>
        public int Count => count;

        public PoolItem<T> GetItem()
        {
            lock (free)
            {
                while (true)
                {
                    if (free.Count > 0)
                    {
                        return new PoolItem<T>(this, free.Pop());
                    }

                    var resource = factory(this);
                    if (resource != null)
                    {
                        count++;
                        return new PoolItem<T>(this, resource);
                    }

                    Monitor.Wait(free);
                }
            }
        }

        internal void SendBackToPool(T resource)
        {
            lock (free)
            {
                free.Push(resource);
                Monitor.Pulse(free);
            }
        }
    }
}
