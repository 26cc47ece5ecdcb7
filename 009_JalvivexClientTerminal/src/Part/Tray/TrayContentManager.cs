/*
 * Finds every type in the assemblies already loaded into the current AppDomain whose interface
 * list contains ITrayContent. It creates one instance of each through a public parameterless
 * constructor and gives all of them one shared TrayContentVisibilityManager built around the given
 * tray view. Discovery and creation run once, inside the constructor, so assemblies loaded later
 * are never scanned. Errors from unloadable assemblies or failing constructors are logged and
 * skipped, so one bad type or assembly does not stop the others from being set up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jalvivex.Common.Utils.Extensions;
using NLog;

namespace Jalvivex.ClientTerminal.Part.Tray
{
    public class TrayContentManager
    {
        private readonly ITrayContentVisibilityManager _visibilityManager;
        /// <summary>
        /// Holds the created contents so they stay referenced for the life of the manager.
        /// </summary>
        private readonly List<ITrayContent> _contents;
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public TrayContentManager(ITrayView trayView)
        {
            _visibilityManager = new TrayContentVisibilityManager(trayView);
            _contents = new List<ITrayContent>();
            InitializeContentCollection();
        }

        private void InitializeContentCollection()
        {
            var types = GetImplementations();
            foreach (var t in types)
            {
                try
                {
                    // A type without a public parameterless constructor gets null from
                    // GetConstructor and is skipped without a log entry; an abstract type that has
                    // such a constructor throws on Invoke and ends up in the catch below.
                    var instance = t.GetConstructor(new Type[] {})?.Invoke(null) as ITrayContent;
                    if (instance != null)
                    {
                        instance.VisibilityManager = _visibilityManager;
                        _contents.Add(instance);
                    }
                }
                catch (Exception e)
                {
                    // Only the message is logged, and the loop goes on with the next type.
                    _logger.Error(e.Message);
                }
                
            }
        }

        private List<Type> GetImplementations()
        {
            var result = new List<Type>();
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly assembly in assemblies)
            {
                Type[] types;
                try
                {
                    // GetTypes throws ReflectionTypeLoadException if any type in the assembly
                    // fails to load; the whole assembly is then skipped.
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    _logger.Error(
                        e,
                        "Cannot scan assembly due to {0}",
                        e.LoaderExceptions.SafeSurroundAndJoin(", ", "[", "]"));
                    continue;
                }
                foreach (var type in types)
                {
                    if (type == null)
                    {
                        continue;
                    }
                    var interfaces = type.GetInterfaces();
                    // GetInterfaces also returns interfaces inherited from base classes and other
                    // interfaces, so subclasses of an implementer and interfaces that extend
                    // ITrayContent match too. Interfaces have no constructor, so they are dropped
                    // in InitializeContentCollection.
                    var contains = interfaces.Any(x => (x != null) && (x == typeof(ITrayContent)));
                    if (contains)
                    {
                        result.Add(type);
                    }
                }
            }
            return result;
        }
    }
}
