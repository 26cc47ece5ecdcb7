/*
 * Turns a settings backend into its frontend ISettings by creating a proxy of the type named in
 * the backend's FrontendSettingsTypeAttribute. Results are cached per backend under a lock, so
 * wrapping the same backend again, from any thread, returns the same frontend instance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Jalvivex.Config.Reader.Impl.Inpc;

namespace Jalvivex.ClientTerminal.Framework.Settings
{
    public static class SettingsWrapper
    {
        private static readonly Dictionary<ISettingsBackend, ISettings> settingsCache = new Dictionary<ISettingsBackend, ISettings>(20);
        private static readonly Type frontendTypeAttribute = typeof(FrontendSettingsTypeAttribute);

        public static ISettings WrapBackend(this ISettingsBackend backend)
        {
            // Checked on every call, cached or not, so a backend must have PersistId set before it
            // can be wrapped.
            if (backend.PersistId == null)
                throw new InvalidOperationException("[WRAP] Settings backend object should have PersistId filled in");

            lock (settingsCache)
            {
                if (settingsCache.ContainsKey(backend))
                    return settingsCache[backend];

                var type = backend.GetType();
                var attributes = type.GetCustomAttributes(frontendTypeAttribute, false);
                if (attributes.Length < 1)
                    throw new InvalidOperationException(
                        "Type `" + type + "` has no FrontendSettingsType attribute and it can't be therefore loaded from storage.");
                var attribute = attributes[0] as FrontendSettingsTypeAttribute;
                if (attribute == null)
                    throw new InvalidOperationException("We asked for the attribute, but got something else");

                var t = attribute.FrontendType;
                // The proxy is built from the frontend type and the backend; a result that is not
                // an ISettings is rejected before anything is cached.
                var settings = InpcRollbackProxyCreator.Instance.Create(t, backend) as ISettings;
                if (settings == null)
                    throw new InvalidOperationException("FrontendSettingsType should implement ISettings interface!");

                settingsCache[backend] = settings;

                return settings;
            }
        }
    }
}
