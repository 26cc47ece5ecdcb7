/*
 * Keeps a many-to-many relation between masters and slaves in two list dictionaries, one per
 * direction, so lookups are cheap both ways. Every change goes through AddInternal or
 * RemoveInternal, which always update both directions together. A reader-writer lock allows
 * concurrent reads and one writer at a time.
 */
using System.Collections.Generic;
using System.Threading;
using Jalvivex.Common.Utils.RwLock;

namespace Jalvivex.Common.Utils
{
    public class MasterToSlaveRelationsCache<TMaster, TSlave>
    {
        public bool Add(TMaster master, TSlave slave)
        {
            using (new WriteLockHolder(lockObj))
            {
                return AddInternal(master, slave);
            }
        }

        /// <summary>
        /// Writes the reverse direction first; the return value is only what the master-to-slave
        /// dictionary's Add reports. The caller must already hold the write lock.
        /// </summary>
        private bool AddInternal(TMaster master, TSlave slave)
        {
            slaveToMasterListDictionary.Add(slave, master);
            return masterToSlaveListDictionary.Add(master, slave);
        }

        public bool Remove(TMaster master, TSlave slave)
        {
            using (new WriteLockHolder(lockObj))
            {
                return RemoveInternal(master, slave);
            }
        }

        /// <summary>
        /// Mirrors AddInternal. The caller must hold the write lock.
        /// </summary>
        private bool RemoveInternal(TMaster master, TSlave slave)
        {
            slaveToMasterListDictionary.Remove(slave, master);
            return masterToSlaveListDictionary.Remove(master, slave);
        }

        public TSlave[] GetSlaves(TMaster master)
        {
            using (new ReadLockHolder(lockObj))
            {
                return masterToSlaveListDictionary.GetValues(master);
            }
        }

        /// <summary>
        /// Replaces all slaves of a master in a single write-locked step, so readers never see a
        /// half-updated set. A null slaves clears the master and stops there. RemoveMaster takes
        /// the write lock again while it is already held, which works only because the lock
        /// supports recursion.
        /// </summary>
        public void SetSlaves(TMaster master, IEnumerable<TSlave> slaves)
        {
            using (new WriteLockHolder(lockObj))
            {
                RemoveMaster(master);

                if (slaves == null)
                    return;

                foreach (var slave in slaves)
                {
                    AddInternal(master, slave);
                }
            }
        }

        public TMaster[] GetMasters(TSlave slave)
        {
            using (new ReadLockHolder(lockObj))
            {
                return slaveToMasterListDictionary.GetValues(slave);
            }
        }

        /// <summary>
        /// GetValues returns null for an unknown master, so there is nothing to remove. The array
        /// is a copy taken before the loop, so removing entries while iterating is fine.
        /// </summary>
        public void RemoveMaster(TMaster master)
        {
            using (new WriteLockHolder(lockObj))
            {
                TSlave[] slaves = masterToSlaveListDictionary.GetValues(master);

                if (slaves == null)
                    return;

                foreach (TSlave slave in slaves)
                {
                    RemoveInternal(master, slave);
                }
            }
        }

        public bool HasSlave(TMaster master, TSlave slave)
        {
            using (new ReadLockHolder(lockObj))
            {
                return masterToSlaveListDictionary.HasValue(master, slave);
            }
        }

        private readonly SimpleObjectToObjectListDictionary<TMaster, TSlave> masterToSlaveListDictionary = new SimpleObjectToObjectListDictionary<TMaster, TSlave>();
        private readonly SimpleObjectToObjectListDictionary<TSlave, TMaster> slaveToMasterListDictionary = new SimpleObjectToObjectListDictionary<TSlave, TMaster>();

        /// <summary>
        /// SupportsRecursion is needed because SetSlaves nests RemoveMaster's write lock inside its
        /// own.
        /// </summary>
        private readonly ReaderWriterLockSlim lockObj =
            new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
    }
}
