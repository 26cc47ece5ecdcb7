/*
 * Keeps a per-thread registry of one presenter, one UI dispatcher thread and one background
 * dispatcher thread, held in ThreadStatic fields so each thread sees only its own values. The
 * ManagedPresenterBase constructor reads both threads and then registers itself. The thread
 * registrations must therefore happen first, on that same thread, or the presenter gets null
 * threads. Each slot can be set once per thread, and nothing here clears it.
 */
using System;
using Jalvivex.ClientTerminal.Framework.Threading.Standalone;

namespace Jalvivex.ClientTerminal.Framework.Manager
{
    public static class ThreadPresenterService
    {
        /// <summary>
        /// Null on every thread until that thread registers a presenter.
        /// </summary>
        [ThreadStatic]
        private static IManagedPresenter currentPresenter;

        [ThreadStatic]
        private static SynchronizedDispatcherThreadEx currentBgThread;

        [ThreadStatic]
        private static SynchronizedDispatcherThreadEx currentUIThread;

        public static void RegisterCurrentThreadPresenter(this IManagedPresenter presenter)
        {
            if (presenter == null) {
                throw new ArgumentNullException("presenter");
            }
            // A second registration on the same thread throws rather than replacing the first, so
            // one thread holds at most one presenter.
            if (currentPresenter != null) {
                throw new InvalidOperationException(string.Format("This thread already has its presenter registered (presenter {0} attempted to override already existing presenter {1})", presenter.GetType(), currentPresenter.GetType()));
            }
            currentPresenter = presenter;
        }

        public static void RegisterBackgroundThreadForCurrentThread(SynchronizedDispatcherThreadEx backgroundThread)
        {
            if (backgroundThread == null) {
                throw new ArgumentNullException("backgroundThread");
            }
            if (currentBgThread != null) {
                throw new InvalidOperationException(string.Format("This thread already has its background thread registered (thread `{0}`#{1} attempted to override already existing thread `{2}`#{3})", backgroundThread.Thread.Name, backgroundThread.Thread.ManagedThreadId, currentBgThread.Thread.Name, currentBgThread.Thread.ManagedThreadId));
            }
            currentBgThread = backgroundThread;
        }

        public static void RegisterUIThreadForCurrentThread(SynchronizedDispatcherThreadEx uiThread)
        {
            if (uiThread == null) {
                throw new ArgumentNullException("uiThread");
            }
            if (currentUIThread != null) {
                throw new InvalidOperationException(string.Format("This thread already has its UI thread registered (thread `{0}`#{1} attempted to override already existing thread `{2}`#{3})", uiThread.Thread.Name, uiThread.Thread.ManagedThreadId, currentUIThread.Thread.Name, currentUIThread.Thread.ManagedThreadId));
            }
            currentUIThread = uiThread;
        }

        /// <summary>
        /// Returns null when the calling thread has registered nothing, even if another thread has.
        /// </summary>
        public static IManagedPresenter GetCurrentThreadPresenter()
        {
            return currentPresenter;
        }

        public static SynchronizedDispatcherThreadEx GetCurrentBackgroundThread()
        {
            return currentBgThread;
        }

        public static SynchronizedDispatcherThreadEx GetCurrentUIThread()
        {
            return currentUIThread;
        }
    }
}
