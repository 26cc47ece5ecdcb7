/*
 * Extension that applies getValue to a possibly-null reference, returning defaultValue when it is
 * null.
 */
using System;

namespace Jalvivex.Common.Utils
{
    public static class ObjectExtensions
    {
        public static TValue GetOrDefault<TObj, TValue>(this TObj obj, Func<TObj, TValue> getValue, TValue defaultValue = default(TValue)) where TObj : class
        {
            if (obj != null)
                return getValue(obj);

            return defaultValue;
        }
    }
}
