/*
 * Reports whether a type, given directly or as a generic argument, implements ISingleWindow,
 * including through inheritance.
 */
using System;

namespace Jalvivex.ClientTerminal.Framework.Manager
{
    public static class WindowHelper
    {
        public static bool IsSingle<T>() {
            return IsSingle(typeof(T));
        }

        public static bool IsSingle(this Type t)
        {
            return singleWindowInterface.IsAssignableFrom(t);
        }

        static readonly Type singleWindowInterface = typeof(ISingleWindow);
    }
}
