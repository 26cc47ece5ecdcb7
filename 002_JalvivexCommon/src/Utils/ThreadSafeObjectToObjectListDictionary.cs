/*
 * Overrides the four read operations of ObjectToObjectListDictionary so that each base call runs
 * while holding the base class's DataWriteLock. Other members are inherited unchanged.
 */
using System.Collections.Generic;

namespace Jalvivex.Common.Utils
{
    public class ThreadSafeObjectToObjectListDictionary<TKey, TValue> : ObjectToObjectListDictionary<TKey, TValue>
    {
        public override ICollection<TKey> GetKeys()
        {
            // The lock is held only while the base call runs. Whatever the caller does with the
            // returned collection afterwards is outside it.
            lock (DataWriteLock)
            {
                return base.GetKeys();
            }
        }

        public override ICollection<TValue> GetMultipleValues(IEnumerable<TKey> keys)
        {
            lock (DataWriteLock)
            {
                return base.GetMultipleValues(keys);
            }
        }

        public override bool HasKey(TKey key)
        {
            lock (DataWriteLock)
            {
                return base.HasKey(key);
            }
        }

        public override TValue[] GetValues(TKey key)
        {
            lock (DataWriteLock)
            {
                return base.GetValues(key);
            }
        }
    }
}
