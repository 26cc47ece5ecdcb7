/*
 * Builds LocalizedString values from a format and its arguments. Arguments that are not simple
 * types become strings, and for enum arguments a resource key is also taken from the matching enum
 * member.
 */
using System;
using System.Reflection;

namespace Jalvivex.Common.Utils
{
    // ReSharper disable once InconsistentNaming
    public static class Strings
    {
        /// <summary>
        /// Only Format is set here.
        /// </summary>
        public static LocalizedString T(string message)
        {
            return new LocalizedString
            {
                Format = message
            };
        }

        public static LocalizedString T(string format, params object[] args)
        {
            // args is rewritten in place, so an array the caller passes explicitly is changed too.
            PrepareArguments(args, out object[] keys);

            return new LocalizedString
            {
                Format = format,
                Arguments = args,
                ResourceKeys = keys
            };
        }

        private static void PrepareArguments(object[] args, out object[] keys)
        {
            // keys stays null unless some enum argument resolves; once created it runs parallel to
            // args, with null at every other position.
            keys = null;

            // For each message argument:
            for (var i = 0; i < args.Length; i++)
            {
                object arg = args[i];

                // If the value is a simple type, leave it as is.
                if (arg == null || arg is int || arg is double || arg is bool ||
                    arg is TimeSpan || arg is DateTime || arg is DateTimeOffset)
                {
                    continue;
                }

                // Get the string representation of the value.
                string str = arg.ToString();
                args[i] = str;

                // Check if it is an resource key
                if (arg is Enum)
                {
                    // A combined flags value or an undefined number turns into a string that names
                    // no member, so no key is recorded for it.
                    MemberInfo[] members = arg.GetType().GetMember(str);

                    if (members.Length > 0)
                    {
                        if (keys == null)
                            keys = new object[args.Length];

                        keys[i] = DisplayNameUtils.GetResourceKey(members[0]);
                    }
                }
            }
        }
    }
}
