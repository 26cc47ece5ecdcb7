/*
 * Creates and caches window presenters resolved from a Castle Windsor container. Types that
 * WindowHelper marks as single get one cached instance per runtime type. Other types keep a list
 * of instances, and a request reuses the first one whose IsSame accepts the parameters. Each new
 * presenter gets a serial number and its own STA UI thread and MTA background thread, is resolved
 * on the UI thread, and then PresenterCreated fires. When a presenter raises PresenterDisposing,
 * it is dropped from the cache and released from the container together with its Additional
 * objects.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Standalone;
using Castle.Windsor;

namespace Jalvivex.ClientTerminal.Framework.Manager
{
    using System.Diagnostics;
    using NLog;

    public class WindsorWindowManager : IWindowManager
    {
        #region statics

        /// <summary>
        /// Parameter name under which Create stores the window serial before resolving the
        /// presenter.
        /// </summary>
        public const string SerialParameterKey = "Serial#";

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        #endregion

        private readonly IWindsorContainer container;
        private readonly UIThreadHelper uiHelper;
        /// <summary>
        /// Both caches are keyed by the presenter's runtime type. Compound check-then-add steps
        /// still lock the dictionary itself, since the concurrent type alone does not make them
        /// atomic.
        /// </summary>
        private readonly IDictionary<Type, IManagedPresenter> singles = new ConcurrentDictionary<Type, IManagedPresenter> ();
        private readonly IDictionary<Type, IList<IManagedPresenter>> multiples = new ConcurrentDictionary<Type, IList<IManagedPresenter>> ();

        public WindsorWindowManager (IWindsorContainer container, UIThreadHelper uiHelper)
        {
            this.container = container;
            this.uiHelper = uiHelper;
        }

        /// <summary>
        /// Get single or multy form by type.
        /// If window is multy and parameters matches already created - return already created otherwise create and return new.
        /// </summary>
        /// <typeparam name="T">Type of messager presenter</typeparam>
        /// <param name="parameters">Might be null or connected with for pesennter creation</param>
        /// <returns>New or already created single or multy form of messager</returns>
        public T Get<T>(Dictionary<string, object> parameters) where T : IManagedPresenter
        {
            return (T)this.Get(typeof (T), parameters);
        }

        public T Get<T>() where T : IManagedPresenter
        {
            return this.Get<T>(null);
        }

        public IManagedPresenter Get(Type type)
        {
            return this.Get(type, null);
        }

        /// <summary>
        /// Single types go to GetSingleWindow. For other types the list is found or created, then
        /// searched for a compatible presenter, and a new one is created and appended only when
        /// none matches.
        /// </summary>
        public IManagedPresenter Get(Type type, Dictionary<string, object> parameters)
        {
            if (WindowHelper.IsSingle(type))
            {
                return this.GetSingleWindow(type, parameters);
            }

            IList<IManagedPresenter> existing;
            lock (this.multiples) this.multiples.TryGetValue(type, out existing);

            if (existing == null)
            {
                lock (this.multiples)
                {
                    // The lookup is repeated under the lock, because another thread may have
                    // registered the type between the two locks.
                    this.multiples.TryGetValue(type, out existing);
                    if (existing == null)
                    {
                        // A requested base or interface type matches a list registered under a
                        // derived runtime type; for example, asking for an interface finds the
                        // list stored under its implementing class. The first assignable key in
                        // enumeration order wins.
                        foreach (var pair in this.multiples)
                        {
                            if (type.IsAssignableFrom(pair.Key))
                            {
                                existing = pair.Value;
                                break;
                            }
                        }
                    }
                    if (existing == null)
                    {
                        // The first instance is created while the dictionary lock is held, so
                        // PresenterCreated handlers also run under it.
                        var win = this.Create(type, parameters);
                        existing = new List<IManagedPresenter> { win };
                        // The key is the runtime type of the presenter, so a caller type that
                        // resolves to a different concrete type finds this entry through the
                        // assignability scan above.
                        this.multiples.Add(win.GetType(), existing);
                        return win;
                    }
                }
            }

            IManagedPresenter existingForm = null;

            // Scanning under the list lock keeps concurrent Add and Remove calls from changing the
            // list mid-enumeration. An exception from one presenter's IsSame is logged, and that
            // presenter is treated as not matching.
            lock (existing)
                foreach (var form in existing)
                {
                    try
                    {
                        if (form.IsSame(parameters))
                        {
                            existingForm = form;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Warn(ex, "Error while checking presenter compatibility");
                    }
                }

            if (existingForm != null)
            {
                // With null parameters a reused presenter is returned unchanged.
                if (parameters != null)
                {
                    existingForm.ApplyParameters(parameters);
                }
                return existingForm;
            }

            var windows = this.Create(type, parameters);
            lock (existing) existing.Add(windows);
            return windows;
        }

        /// <summary>
        /// Uses the same double-checked lookup as for multiple windows, but the fallback scan tests
        /// whether a cached instance is of the requested type, and a found instance gets any
        /// non-null parameters applied.
        /// </summary>
        private IManagedPresenter GetSingleWindow(Type type, Dictionary<string, object> parameters)
        {
            IManagedPresenter existing;
            lock (this.singles) this.singles.TryGetValue(type, out existing);
            if (existing == null)
            {
                lock (this.singles)
                {
                    this.singles.TryGetValue(type, out existing);
                    if (existing == null)
                    {
                        foreach (var single in this.singles.Values)
                        {
                            if (type.IsInstanceOfType(single))
                            {
                                existing = single;
                                break;
                            }
                        }
                    }
                    if (existing == null)
                    {
                        existing = this.Create(type, parameters);
                        this.singles.Add(existing.GetType(), existing);
                        return existing;
                    }
                }
            }

            if (parameters != null)
            {
                existing.ApplyParameters(parameters);
            }
            return existing;
        }

        private T Create<T>(Dictionary<string, object> parameters) where T : IManagedPresenter
        {
            return (T)this.Create(typeof(T), parameters);
        }

        public static int GetNextWindowSerial()
        {
            // The counter is shared across all managers in the process, and the first call returns
            // 1.
            return Interlocked.Increment(ref windowSerial);
        }

        private static int windowSerial = 0;

        public event Action<IWindowManager, IManagedPresenter> PresenterCreated;

        /// <summary>
        /// Each presenter gets a dedicated STA thread for its UI and an MTA thread for background
        /// work, both named with the type and serial for diagnostics.
        /// </summary>
        protected virtual IManagedPresenter Create(Type type, Dictionary<string, object> parameters)
        {
            var sw = Stopwatch.StartNew();
            var serial = GetNextWindowSerial();

            var uiThread = new SynchronizedDispatcherThreadEx(
                ApartmentState.STA, "UI Message Loop for " + type.Name + " (#" + serial + ")", true);
            var bgThread = new SynchronizedDispatcherThreadEx(
                ApartmentState.MTA, "Background thread for " + type.Name + " (#" + serial + ")", true);

            var threadsElapsed = sw.Elapsed;
            logger.Info(
                "UI&Bg threads for the form {0} created in {1:0.000}s",
                type.Name, threadsElapsed.TotalSeconds);

            // ReSharper disable ImplicitlyCapturedClosure
            uiThread.BeginInvoke(new Action(() => ThreadPresenterService.RegisterUIThreadForCurrentThread(uiThread)));
            // These registrations and the UI initialisation are queued on the UI thread before the
            // resolve call below is sent to it.
            uiThread.BeginInvoke(new Action(() => ThreadPresenterService.RegisterBackgroundThreadForCurrentThread(bgThread)));
            uiThread.BeginInvoke(new Action(uiHelper.InitUIThread));
            // ReSharper restore ImplicitlyCapturedClosure

            if (parameters == null)
            {
                // A caller's non-null dictionary is modified in place, with the serial key added
                // or overwritten.
                parameters = new Dictionary<string, object>();
            }
            parameters[WindsorWindowManager.SerialParameterKey] = serial;

            // Wrapping the dictionary in an anonymous object makes Arguments.FromProperties pass
            // it as a constructor argument named parameters.
            object p = new { parameters };
            // Resolution runs synchronously on the new UI thread, so the presenter and its
            // dependencies are constructed there.
            var newForm = (IManagedPresenter)uiThread.Invoke((Func<Type, object, IWindsorContainer, object>)((t, a, c) => c.Resolve(t, Castle.MicroKernel.Arguments.FromProperties(a))), type, p, this.container);

            logger.Info(
                "Form {0} created in {1:0.000}s",
                type.Name, (sw.Elapsed - threadsElapsed).TotalSeconds);

            if (newForm == null)
            {
                throw new InvalidOperationException(
                    "Error occurred while creating window's presenter (" + type.Name + "#" + serial + "), see previous log entries for an exception.");
            }

            // This subscription lets the manager drop the presenter from its caches when it is
            // disposed.
            newForm.PresenterDisposing += this.OnPresenterDisposing;
            this.OnPresenterCreated(newForm);
            return newForm;
        }

        private void OnPresenterCreated(IManagedPresenter presenter)
        {
            // Copying the delegate to a local avoids a race with a handler unsubscribing between
            // the null check and the call.
            var pc = this.PresenterCreated;
            if (pc != null)
            {
                pc(this, presenter);
            }
        }

        private void OnPresenterDisposing(object o)
        {
            var p = o as IManagedPresenter;

            if (p == null)
            {
                logger.Warn("Releasing unknown presenter type {0}", o.GetType());
                return;
            }

            // The cache is chosen by the presenter's runtime type, the same key used when it was
            // registered.
            if (WindowHelper.IsSingle(p.GetType()))
            {
                lock (this.singles)
                {
                    this.singles.Remove(p.GetType());
                }
            }
            else
            {
                IList<IManagedPresenter> existing;
                lock (this.multiples) this.multiples.TryGetValue(p.GetType(), out existing);
                if (existing == null)
                {
                    logger.Warn("Disposing unregistered presenter {0}", p);
                    return;
                }

                lock (existing)
                    existing.Remove(p);
            }

            // After removal from the cache, the handler is detached, and the presenter and each of
            // its Additional objects are released from the container.
            p.PresenterDisposing -= this.OnPresenterDisposing;
            this.container.Release(p);
            foreach (var aux in p.Additional)
            {
                this.container.Release(aux);
            }
        }
    }
}
