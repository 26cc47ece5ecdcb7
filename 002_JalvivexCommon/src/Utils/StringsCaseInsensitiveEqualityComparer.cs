/*
 * Compares strings ignoring case by lowercasing them with the invariant culture, and builds the
 * hash code the same way so that equal strings hash alike; anything that is not a string is
 * handled as null.
 */
using System.Collections;

namespace Jalvivex.Common.Utils
{
    public class StringsCaseInsensitiveEqualityComparer : IEqualityComparer
    {
        bool IEqualityComparer.Equals(object x, object y)
        {
            var xStr = x as string;
            var yStr = y as string;

            if (xStr == null || yStr == null)
                return xStr == yStr;

            return xStr.ToLowerInvariant() == yStr.ToLowerInvariant();
        }

        int IEqualityComparer.GetHashCode(object obj)
        {
            var str = obj as string;
            if (str == null)
                return 0;

            return str.ToLowerInvariant().GetHashCode();
        }
    }
}
