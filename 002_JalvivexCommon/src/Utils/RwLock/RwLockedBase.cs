/*
 * Base class that owns one ReaderWriterLockSlim. Derived classes get read or write lock holders
 * from it, which release the lock when disposed.
 */
using System.Threading;

namespace Jalvivex.Common.Utils.RwLock
{
    public abstract class RwLockedBase
    {
        private readonly ReaderWriterLockSlim rwLock;

        /// <summary>
        /// By default recursion is off, so re-entering the lock on the same thread throws
        /// LockRecursionException.
        /// </summary>
        protected RwLockedBase() : this(LockRecursionPolicy.NoRecursion) {}

        protected RwLockedBase(LockRecursionPolicy recursionPolicy)
        {
            rwLock = new ReaderWriterLockSlim(recursionPolicy);
        }

        protected ReadLockHolder ReadLock()
        {
            return new ReadLockHolder(rwLock);
        }

        protected WriteLockHolder WriteLock()
        {
            return new WriteLockHolder(rwLock);
        }
    }
}
