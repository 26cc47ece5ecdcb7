/*
 * Reads a named regex group as an int, returning 0 when the group did not match, is empty, or does
 * not parse.
 */
using System.Text.RegularExpressions;

namespace Jalvivex.Common.Utils
{
    public static class RegexUtils
    {
        public static int ParseIntValueFromGroup(this GroupCollection groups, string groupName)
        {
            if (!groups[groupName].Success || string.IsNullOrEmpty(groups[groupName].Value))
                return 0;

            int.TryParse(groups[groupName].Value, out int value);

            return value;
        }
    }
}
