/*
 * Runs the WPF Application on its own foreground STA thread. Start builds the themed application
 * on that thread, seals its resources, and blocks until the dispatcher runs a background-priority
 * item, which shows Run is pumping messages. Dispose posts Shutdown to that dispatcher and joins
 * the thread. On first access, Instance creates the object and routes data-binding errors to NLog.
 */
namespace Jalvivex.ClientTerminal.Framework.Wpf.App
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Reflection;
    using System.Threading;
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Shapes;

    using Jalvivex.ClientTerminal.Framework.Manager.Views;
    using Jalvivex.ClientTerminal.Framework.Settings;
    using Jalvivex.Common.Utils;

    using NLog;

    public class WpfApplicationMaintainer : IDisposable
    {
        private static WpfApplicationMaintainer instance;

        /// <summary>
        /// Cache for WindowsBase's ISealable type and its Seal method, filled by InitSealableLink
        /// and read by Seal.
        /// </summary>
        private static Type _sealableType;

        private static MethodInfo _sealableSeal;

        private readonly object _initSync = new object();

        private Thread _applicationThread;

        private Application _application;

        private bool _started;

        public static WpfApplicationMaintainer Instance
        {
            get
            {
                if (instance == null)
                {
                    TraceToNLog traceToNLog = new TraceToNLog(LogLevel.Error);

                    // Only errors from the data-binding trace source reach the listener built with
                    // NLog's Error level.
                    PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Error;
                    PresentationTraceSources.DataBindingSource.Listeners.Add(traceToNLog);

                    instance = new WpfApplicationMaintainer();
                }

                return instance;
            }
        }

        /// <summary>
        /// Finds the loaded WindowsBase assembly by simple name, the type named ISealable in it,
        /// and that type's Seal method; each missing piece throws InvalidOperationException, and
        /// once the type is cached later calls return at once.
        /// </summary>
        private static void InitSealableLink()
        {
            if (_sealableType != null)
            {
                return;
            }

            AppDomain primaryDomain = AppDomain.CurrentDomain;
            Assembly[] assemblies = primaryDomain.GetAssemblies();

            Assembly windowsBaseAssembly = null;

            foreach (Assembly assembly in assemblies)
            {
                if (assembly.GetName().Name == "WindowsBase")
                {
                    windowsBaseAssembly = assembly;
                    break;
                }
            }

            if (windowsBaseAssembly == null)
            {
                throw new InvalidOperationException("Can't find WindowsBase loaded assembly");
            }

            Type[] windowsBaseTypes = windowsBaseAssembly.GetTypes();

            foreach (Type type in windowsBaseTypes)
            {
                if (type.Name == "ISealable")
                {
                    _sealableType = type;
                    break;
                }
            }

            if (_sealableType == null)
            {
                throw new InvalidOperationException("Can't find ISealable interface in the assembly " + windowsBaseAssembly.FullName);
            }

            _sealableSeal = _sealableType.GetMethod("Seal");

            if (_sealableSeal == null)
            {
                throw new InvalidOperationException("Can't find method Seal() in the type " + _sealableType);
            }
        }

        /// <summary>
        /// Invokes Seal on every non-null value implementing ISealable, then recurses into each
        /// merged dictionary; failures other than an InvalidOperationException from Seal propagate.
        /// Depends on InitSealableLink having filled the cache.
        /// </summary>
        private static void Seal(ResourceDictionary resources)
        {
            foreach (DictionaryEntry pair in resources)
            {
                object resource = pair.Value;
                if (resource != null && _sealableType.IsInstanceOfType(resource))
                {
                    try
                    {
                        _sealableSeal.Invoke(resource, null);
                    }
                    catch (TargetInvocationException e) when (e.InnerException is InvalidOperationException)
                    {
                        // if resource is already sealed, ignore the exception
                    }
                }
            }

            foreach (ResourceDictionary child in resources.MergedDictionaries)
            {
                Seal(child);
            }
        }

        /// <summary>
        /// The settings manager is read on the new thread to pick the theme; the caller stays
        /// blocked until that thread's dispatcher runs the background item posted below.
        /// </summary>
        public void Start(ISettingsManager settingsManager)
        {
            _started = true;

            _applicationThread = new Thread(
                () =>
                    {
                        InitSealableLink();

                        CloseMinimizeManagerSettings settings = (CloseMinimizeManagerSettings)settingsManager.GetSettings(typeof(CloseMinimizeManager), null, "CloseMinimizeManager");

                        _application = WpfApplicationFactory.Create(settings.CurrentTheme);

                        // An implicit, setter-less Style keyed by the Rectangle type, added before
                        // sealing so it is sealed with the other resources.
                        _application.Resources.Add(
                            typeof(Rectangle),
                            new Style
                                {
                                    TargetType = typeof(Rectangle)
                                });

                        Seal(_application.Resources);

                        // Background priority means this pulse runs only after Run has started the
                        // loop and higher-priority work is done, which releases the waiting Start.
                        _application.Dispatcher.BeginInvoke(
                            new Action(
                                () =>
                                    {
                                        lock (_initSync)
                                        {
                                            Monitor.PulseAll(_initSync);
                                        }
                                    }),
                            System.Windows.Threading.DispatcherPriority.Background);

                        _application.Run();
                    })
                       {
                           // A foreground thread keeps the process alive until the loop ends; WPF
                           // requires the STA apartment, set below before the thread starts.
                           IsBackground = false,
                           Name = "Wpf Application message loop"
                       };

            _applicationThread.SetApartmentState(ApartmentState.STA);

            // The thread starts under the lock, so its pulse can only run once Wait has released
            // the lock and cannot be lost.
            lock (_initSync)
            {
                _applicationThread.Start();
                Monitor.Wait(_initSync);
            }
        }

        /// <summary>
        /// Shutdown is posted to the application's dispatcher so it runs on that thread, and Join
        /// then waits for Run to return; nothing happens if Start was never called.
        /// </summary>
        public void Dispose()
        {
            if (_started)
            {
                _application.Dispatcher.BeginInvoke(new Action(_application.Shutdown));
                _applicationThread.Join();
            }
        }
    }
}
