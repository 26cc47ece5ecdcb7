/*
 * Takes a write lock on the given ReaderWriterLockSlim when constructed and releases it in
 * Dispose, so a using block bounds the exclusive section.
 */
using System;
using System.Threading;

namespace Jalvivex.Common.Utils.RwLock
{
    public class WriteLockHolder : IDisposable
    {
        private readonly ReaderWriterLockSlim dbLock;

        public WriteLockHolder(ReaderWriterLockSlim dbLock)
        {
            this.dbLock = dbLock;
            dbLock.EnterWriteLock();
        }

        public void Dispose()
        {
            dbLock.ExitWriteLock();
        }
    }
}
