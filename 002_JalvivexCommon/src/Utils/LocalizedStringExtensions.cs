/*
 * Turns a LocalizedString into text, returning null when the value or its format is missing.
 */
namespace Jalvivex.Common.Utils
{
    public static class LocalizedStringExtensions
    {
        public static string ToFormattedString(this LocalizedString value)
        {
            if (value == null || value.Format == null)
            {
                return null;
            }
            else if (value.Arguments == null || value.Arguments.Length == 0)
            {
                // With no arguments the format is returned as is, so literal braces in it cause no
                // format error.
                return value.Format;
            }
            else
            {
                return string.Format(value.Format, value.Arguments);
            }
        }
    }
}
