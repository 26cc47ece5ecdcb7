/*
 * Base for settings stores that keep backends under persist ids and react to backend events. Load
 * wraps a loaded backend into its frontend and hooks it: Saving is routed to SaveBackend,
 * PersistIdChanged to MoveBackend and Copied to CopyBackend, so saves, renames and copies made
 * through a backend reach the store. Calls to RequestStoreBackend are throttled to one
 * StoreBackend run per quiet second on a dedicated saver thread, while Store and Dispose run
 * StoreBackend directly.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Standalone;

namespace Jalvivex.ClientTerminal.Framework.Settings
{
    public abstract class AbstractSettingsStorage : ISettingsStorage, IDisposable
    {
        private readonly IObservable<EventPattern<EventArgs>> storeAggregator;
        private readonly IDisposable storeAggregationHandle;
        private readonly string SaveThreadName = "Settings saver";
        private const int SettingsObjectStoreThrottleMs = 1000;
        private readonly SynchronizedDispatcherThreadEx saveThread;

        protected AbstractSettingsStorage()
        {
            var startThread = false;
            saveThread = new SynchronizedDispatcherThreadEx(ApartmentState.MTA, SaveThreadName, startThread);

            this.storeAggregator = Observable.FromEventPattern<EventHandler, EventArgs>(h => StoreBackendRequested += h, h => StoreBackendRequested -= h, TaskPoolScheduler.Default);
            // Throttle emits only after 1000 ms without a new request: three requests 200 ms apart
            // give a single store about one second after the third. The event is observed on the
            // task pool and the store itself is queued to saveThread.
            this.storeAggregationHandle = storeAggregator.Throttle(TimeSpan.FromMilliseconds(SettingsObjectStoreThrottleMs)).Subscribe(e => OnStoreBackendRequested());
        }

        private event EventHandler StoreBackendRequested;
        protected virtual void RequestStoreBackend()
        {
            var requested = StoreBackendRequested;
            if (requested != null)
                requested(this, EventArgs.Empty);
        }

        protected virtual void OnStoreBackendRequested()
        {
            saveThread.BeginInvoke(new Action(StoreBackend));
        }

        public abstract string GetFreePersistId(string idPrefix);
        public abstract void Export(string filename);
        public abstract void Import(string filename);
        public abstract string ValidateLayoutFile(string filename);

        /// <summary>
        /// Returns null when LoadBackend finds nothing for the id.
        /// </summary>
        public virtual ISettings Load(string persistId)
        {
            var backend = LoadBackend(persistId);
            if (backend == null)
                return null;

            // Assigned before hooking, so the PersistIdChanged raised here reaches this store's
            // MoveBackend only if the backend was already hooked.
            backend.PersistId = persistId;
            HookIntoBackend(backend);

            return SettingsWrapper.WrapBackend(backend);
        }

        protected abstract ISettingsBackend LoadBackend(string persistId);

        /// <summary>
        /// Unsubscribing first makes repeated calls leave one subscription of each handler;
        /// PersistId must be set before hooking.
        /// </summary>
        public virtual void HookIntoBackend(ISettingsBackend backend)
        {
            if (backend.PersistId == null)
                throw new InvalidOperationException("[HOOK] Settings backend object should have PersistId filled in");

            backend.Saving -= OnBackendSave;
            backend.PersistIdChanged -= MoveBackend;
            backend.Copied -= CopyBackend;
            backend.Saving += OnBackendSave;
            backend.PersistIdChanged += MoveBackend;
            backend.Copied += CopyBackend;
        }

        private void OnBackendSave(ISettingsBackend obj)
        {
            this.SaveBackend(obj, true);
        }

        /// <summary>
        /// The id must match both the frontend and its backend; the backend is saved and then
        /// hooked, so its later saves, renames and copies are persisted too.
        /// </summary>
        public virtual void Save(string persistId, ISettings settings)
        {
            if (persistId != settings.PersistId)
                throw new InvalidOperationException("Advertised persist id (`" + persistId + "`) differs from the persist id (`" + settings.PersistId + "`) in the frontend");
            if (persistId != settings.Backend.PersistId)
                throw new InvalidOperationException("Advertised persist id (`" + persistId + "`) differs from the persist id (`" + settings.Backend.PersistId + "`) in the backend");

            SaveBackend(settings.Backend, false);
            HookIntoBackend(settings.Backend);
        }

        protected abstract void SaveBackend(ISettingsBackend settings, bool fromPropertyChange);

        public virtual void Remove(string persistId)
        {
            RemoveBackend(persistId);
        }

        protected abstract void RemoveBackend(string persistId);

        public virtual void Move(ISettings settings, string oldPersistId, string newPersistId)
        {
            if (newPersistId != settings.Backend.PersistId)
                throw new InvalidOperationException("Advertised persist id `" + newPersistId + "` differs from the persist id in backend `" + settings.Backend.PersistId + "`.");
            MoveBackend(settings.Backend, oldPersistId, newPersistId);
        }

        public void Reload()
        {
            ReloadBackend();
            var reloaded = this.Reloaded;
            if (reloaded != null)
                reloaded(this);
        }

        public void HookIntoSettings(ISettings settings)
        {
            HookIntoBackend(settings.Backend);
        }

        public virtual event Action<ISettingsStorage> Reloaded;
		public virtual void Store()
		{
		    StoreBackend();
		}
        /// <summary>
        /// Renames in storage by removing the old entry and saving under the backend's current id;
        /// an unchanged id does nothing.
        /// </summary>
        protected virtual void MoveBackend(ISettingsBackend settings, string oldPersistId, string newPersistId)
        {
            if (oldPersistId == newPersistId)
                return;

            RemoveBackend(oldPersistId);
            SaveBackend(settings, false);
        }
        protected virtual void CopyBackend(ISettingsBackend settings, string oldPersistId, string newPersistId)
        {
            SaveBackend(settings, false);
        }

        protected abstract void StoreBackend();
        protected abstract void ReloadBackend();

        /// <summary>
        /// Stops throttled requests, routes any later request straight to the saver thread, runs
        /// one store on the calling thread, then disposes the saver thread.
        /// </summary>
        public virtual void Dispose()
        {
            this.storeAggregationHandle.Dispose();
            // hook the final backend storage
            StoreBackendRequested += ((sender, args) => OnStoreBackendRequested());
            Store();
            this.saveThread.Dispose();
        }
    }
}
