/*
 * Holds one process-wide IObjectResolver. RegisterInstance fills the slot and throws if it is
 * already filled, UnregisterInstance clears it only when given the same instance, and Instance
 * returns null while nothing is registered.
 */
using System;

namespace Jalvivex.ClientTerminal.Framework.Resolver
{
    public static class ObjectResolver
    {
        private static IObjectResolver instance;

        public static void RegisterInstance(IObjectResolver newInstance)
        {
            if (instance != null)
            {
                throw new InvalidOperationException("IObjectResolver instance is already registered.");
            }

            instance = newInstance;
        }

        public static void UnregisterInstance(IObjectResolver oldInstance)
        {
            if (instance != oldInstance)
            {
                throw new InvalidOperationException("Object resolver instances do not match.");
            }

            instance = null;
        }

        public static IObjectResolver Instance => instance;
    }
}
