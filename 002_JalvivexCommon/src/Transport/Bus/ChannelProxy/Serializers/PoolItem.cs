/*
 * Lends a resource taken from a ResourcePool<T> and hands it back when disposed, so it fits a
 * using block; it also converts implicitly to T.
 */
using System;

namespace Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers
{
    public sealed class PoolItem<T> : IDisposable where T : class
    {
        T resource;
        readonly ResourcePool<T> pool;

        internal PoolItem(ResourcePool<T> pool, T resource)
        {
            this.pool = pool;
            this.resource = resource;
        }

        public static implicit operator T(PoolItem<T> item)
        {
            return item.Resource;
        }

        public T Resource => resource;

        /// <summary>
        /// After Dispose, the Resource property and the implicit conversion both return null.
        /// </summary>
        public void Dispose()
        {
            pool.SendBackToPool(resource);
            resource = null;
        }


    }
}
