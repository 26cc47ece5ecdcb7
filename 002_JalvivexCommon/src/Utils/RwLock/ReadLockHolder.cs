/*
 * Takes a read lock on the given ReaderWriterLockSlim when constructed and releases it in Dispose,
 * for use in a using block. Dispose must run on the thread that entered the lock.
 */
using System;
using System.Threading;

namespace Jalvivex.Common.Utils.RwLock
{
    public class ReadLockHolder : IDisposable
    {
        private readonly ReaderWriterLockSlim dbLock;

        public ReadLockHolder(ReaderWriterLockSlim dbLock)
        {
            this.dbLock = dbLock;
            dbLock.EnterReadLock();
        }

        public void Dispose()
        {
            dbLock.ExitReadLock();
        }
    }
}
